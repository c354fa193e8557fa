/*
 * Builds the JSON envelopes that the derived controllers return and handles single-file uploads.
 * The result helpers wrap content, an optional total and a list of field errors in ResultObject,
 * ResultFlexObject or ResultList, and send them with GET allowed. SaveUploadedFile checks the
 * file's size and extension against app settings, writes the first posted file under the upload
 * folder and returns its stored name. Upload calls it and then SaveFileRecord, and turns any
 * exception into an error envelope keyed to the request's key.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository;
using PrileTor.ICRUDS;
using System.Configuration;
using System.Linq;
using PrileTor.Abstraction.Results;

namespace PrileTor.Abstraction.Controllers
{
    public class BasicController : Controller
    {
        public BasicController() : base()
        {
        }


        protected virtual JsonResult GetObjectResult(Object objectResult, List<ErrorObject> errors)
        {
            ResultObject<Object> ro = new ResultObject<Object>(objectResult, errors);
            return Json(ro, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Always produces exactly one ErrorObject, so the reply's errors list has one entry even
        /// when the field or message is empty.
        /// </summary>
        protected virtual JsonResult GetObjectResultWithException(Object objectResult, string field, string exceptionMessage)
        {
            List<ErrorObject> listErrors = new List<ErrorObject>();
            listErrors.Add(new ErrorObject(field, exceptionMessage));
            ResultObject<Object> ro = new ResultObject<Object>(objectResult, listErrors);
            return Json(ro, JsonRequestBehavior.AllowGet);
        }
        protected virtual JsonResult GetFlexObjectResult(Object objectResult, long total, List<ErrorObject> errors)
        {
            ResultFlexObject<Object> ro = new ResultFlexObject<Object>(objectResult, total, errors);
            return Json(ro, JsonRequestBehavior.AllowGet);
        }

        protected virtual JsonResult GetListResult(List<Object> list, long total=0, List<ErrorObject> errors=null)
        {
            ResultList<Object> rl = new ResultList<object>()
            {
                contents = list,
                total = total,
                errors = errors
            };
            JsonResult rs = Json(rl, JsonRequestBehavior.AllowGet);
            // Json() serializes with JavaScriptSerializer, and raising MaxJsonLength to
            // int.MaxValue keeps large lists from failing its default length limit.
            rs.MaxJsonLength = int.MaxValue;
            return rs;
        }

        protected virtual JsonResult GetListResultWithException(List<Object> list, long total = 0, string field="", string exceptionMessage="")
        {
            List<ErrorObject> listErrors = new List<ErrorObject>();
            listErrors.Add(new ErrorObject(field, exceptionMessage));
            ResultList<Object> rl = new ResultList<object>()
            {
                contents = list,
                total = total,
                errors = listErrors
            };
            JsonResult rs = Json(rl, JsonRequestBehavior.AllowGet);
            rs.MaxJsonLength = int.MaxValue;
            return rs;
        }



        /// <summary>
        /// Application-relative path, mapped through Server.MapPath when the file is saved;
        /// override it to store uploads elsewhere.
        /// </summary>
        protected virtual string GetUploadFolderPath()
        {
            return "~/uploads/";
        }

        /// <summary>
        /// The default records nothing and returns false, so Upload replies with null content
        /// unless a subclass persists the file and returns true.
        /// </summary>
        protected virtual bool SaveFileRecord(Object recordId, string fileName)
        {
            return false;
        }

        protected virtual string SaveUploadedFile()
        {
            // Only the first posted file is handled; with no file, or a zero-length one, the
            // method returns null instead of throwing.
            if (Request.Files.Count > 0)
            {
                HttpPostedFileBase hpf = Request.Files[0];
                if (hpf != null && hpf.ContentLength > 0)
                {
                    // The default limit is 1024 KB and is compared in bytes; for example, a
                    // MaxFileSizeInKB setting of 2048 allows up to 2048 × 1024 = 2,097,152 bytes.
                    int maxFileSizeInKb = 1024, fileSize = hpf.ContentLength;
                    string fileSizeInKb = ConfigurationManager.AppSettings["MaxFileSizeInKB"];
                    try
                    {

                        maxFileSizeInKb = int.Parse(fileSizeInKb);
                    }catch(Exception)
                    {
                        // an absent or unreadable setting keeps the default
                    }
                    if (fileSize <= (1024 * maxFileSizeInKb))
                    {
                        string[] allowedExtensions = { ".jpg", ".png" };
                        try
                        {
                            // A missing AllowedExtensions setting makes Split throw on null, so
                            // the .jpg/.png default stays.
                            allowedExtensions = ConfigurationManager.AppSettings["AllowedExtensions"].Split(',');
                        }catch(Exception)
                        {
                            // an absent setting keeps the default
                        }
                        string fileExtension = System.IO.Path.GetExtension(hpf.FileName);
                        // Each comma-separated entry is matched as written, ignoring case, against
                        // the extension including its dot; for example, "photo.PNG" matches
                        // ".png".
                        if (allowedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                        {
                            // The 32-hex-digit GUID prefix keeps names unique, and
                            // Path.GetFileName drops any directory part the client sent, so two
                            // uploads of "a.jpg" become two different files.
                            string safeFileName = Guid.NewGuid().ToString("N") + "_" + System.IO.Path.GetFileName(hpf.FileName);
                            var fileName = System.IO.Path.Combine(Server.MapPath(GetUploadFolderPath()), safeFileName);
                            hpf.SaveAs(fileName);
                            return safeFileName;
                        }
                        else
                        {
                            // Size and type failures are thrown as plain exceptions, and Upload
                            // sends their messages back to the client.
                            throw new Exception(string.Format("{0} file type is not allowed.", hpf.FileName));
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("{0} file size exceeded limit.", hpf.FileName));
                    }
                }
            }
            return null;
        }
        [HttpPost]
        public virtual JsonResult Upload(WebInput webInput)
        {
            string fileName = string.Empty;
            try
            {
                fileName = SaveUploadedFile();
            }
            catch (Exception ex)
            {
                // For a rejected file, the reply echoes the request key as content, with the
                // exception message and an empty field.
                return GetObjectResultWithException(webInput.key, string.Empty, ex.Message);
            }
            try
            {
                // fileName is null here when no file was posted; SaveFileRecord decides what to do
                // with it.
                if (SaveFileRecord(webInput.key, fileName))
                {
                    return GetObjectResult(fileName, null);
                }
                return GetObjectResult(null, null);
            }catch(Exception ex)
            {
                return GetObjectResultWithException(webInput.key, "", ex.Message);
            }
        }
    }
}
