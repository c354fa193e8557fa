/*
 * Handles create and update requests that carry both a model and an uploaded file. Each action
 * saves the file first through SaveUploadedFile and rejects the request on a size or type error.
 * It then validates the model and passes it, with the stored file name, to an overridable save
 * hook whose result is returned. The default hooks return the object unchanged without storing
 * anything.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using System.Threading.Tasks;
using PrileTor.Abstraction.Results;
using Newtonsoft.Json;
using System.Data.Entity;

namespace PrileTor.Abstraction.Controllers
{
    public class MultipartFormController<T> : CRUDLController<T> where T : class
    {
        public MultipartFormController() : base()
        {
            m_DBContext = GetDBContext();
            m_CRUDLMRepository = GetRepository();
        }
        /// <summary>
        /// Receives the stored file name, or null when no file was posted.
        /// </summary>
        protected virtual async Task<T> SaveNewFileContent(T contentObject, string fileName)
        {
            return contentObject;
        }
        [HttpPost]
        public async virtual Task<JsonResult> CreateFileContent(T contentObject)
        {
            string fileName = string.Empty;
            try
            {
                fileName = SaveUploadedFile();
            }
            catch (Exception ex)
            {
                // A rejected upload stops the action before validation and returns only the error
                // message.
                return GetContentObjectResultWithException(null, string.Empty, ex.Message);
            }
            T savedContentObject = null;
            // TryValidateModel records its failures in ModelState, which the reply then reports.
            if (TryValidateModel(contentObject))
            {
                savedContentObject = await SaveNewFileContent(contentObject, fileName);
                return GetContentObjectResult(savedContentObject, null);
            }
            // savedContentObject is still null here, so a validation failure replies with null
            // content and the ModelState errors.
            return GetModelStateResultObject(savedContentObject, ModelState);
        }

        protected virtual async Task<T> SaveExistingFileContent(T contentObject, string fileName)
        {
            return contentObject;
        }

        [HttpPost]
        public async virtual Task<JsonResult> UpdateFileContent(T contentObject)
        {
            string fileName = string.Empty;
            try
            {
                fileName = SaveUploadedFile();
            }
            catch (Exception ex)
            {
                return GetContentObjectResultWithException(null, string.Empty, ex.Message);
            }
            T savedContentObject = null;
            if (TryValidateModel(contentObject))
            {
                savedContentObject = await SaveExistingFileContent(contentObject, fileName);
                return GetContentObjectResult(savedContentObject, null);
            }
            else
            {
                return GetModelStateResultObject(savedContentObject, ModelState);
            }
        }

    }
}
