/*
 * Typed versions of the result helpers that first pass their content through a Newtonsoft round
 * trip. Each helper serializes the object, or the whole ResultList, with reference loops ignored
 * and then deserializes it back. The JavaScriptSerializer behind Json() therefore receives a fresh
 * object graph with no cycles. The CRUD actions build their replies through these helpers.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using PrileTor.Abstraction.Results;
using Newtonsoft.Json;
using System.Web.Mvc.Routing;

namespace PrileTor.Abstraction.Controllers
{
    public class ContentController<T> : BasicController
    {
        public ContentController() : base()
        {
        }

        protected virtual JsonResult GetContentObjectResult(T objectResult, List<ErrorObject> errors)
        {
            // Indented formatting only affects the intermediate string, which is discarded once it
            // has been deserialized.
            var oc = JsonConvert.SerializeObject(objectResult, new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
            });
            // Members that Newtonsoft skips, such as looping back-references, are missing from the
            // copy sent to the client. A null objectResult serializes to "null" and comes back as
            // null.
            var rc = JsonConvert.DeserializeObject<T>(oc);
            ResultObject<T> ro = new ResultObject<T>(rc, errors);
            return Json(ro, JsonRequestBehavior.AllowGet);
        }
        protected virtual JsonResult GetContentObjectResultWithException(T objectResult, string field, string exceptionMessage)
        {
            List<ErrorObject> listErrors = new List<ErrorObject>();
            listErrors.Add(new ErrorObject(field, exceptionMessage));
            var oc = JsonConvert.SerializeObject(objectResult, new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
            });
            var rc = JsonConvert.DeserializeObject<T>(oc);
            ResultObject<T> ro = new ResultObject<T>(rc, listErrors);
            return Json(ro, JsonRequestBehavior.AllowGet);
        }

        protected virtual JsonResult GetContentListResult(List<T> list, long total = 0, List<ErrorObject> errors = null)
        {
            ResultList<T> rl = new ResultList<T>()
            {
                contents = list,
                total = total,
                errors = errors
            };
            var ol = JsonConvert.SerializeObject(rl, new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
            });
            // The whole envelope, errors included, goes through the round trip. MaxJsonLength is
            // lifted to int.MaxValue so long lists are not rejected by the serializer's default
            // limit.
            JsonResult rs = Json(JsonConvert.DeserializeObject<ResultList<T>>(ol), JsonRequestBehavior.AllowGet);
            rs.MaxJsonLength = int.MaxValue;
            return rs;
        }
        protected virtual JsonResult GetContentListResultWithException(List<T> listRecords, long total = 0, string field = "", string message = "")
        {
            List<ErrorObject> listErrors = new List<ErrorObject>();
            listErrors.Add(new ErrorObject(field, message));
            ResultList<T> rl = new ResultList<T>()
            {
                contents = listRecords,
                total = total,
                errors = listErrors
            };
            var ol = JsonConvert.SerializeObject(rl, new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
            });
            JsonResult rs = Json(JsonConvert.DeserializeObject<ResultList<T>>(ol), JsonRequestBehavior.AllowGet);
            rs.MaxJsonLength = int.MaxValue;
            return rs;
        }
    }
}
