/*
 * Adds JSON anti-forgery validation to the create, update, delete and file-content actions of the
 * multipart form controller without changing what they do. Each override only carries the
 * attribute and delegates to the base action, so the token check runs as an authorization filter
 * before anything is saved. Read and List are inherited without the attribute.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using System.IO;
using System.Threading.Tasks;
using PrileTor.Abstraction.Results;
using Newtonsoft.Json;
using System.Web.Mvc.Routing;

namespace PrileTor.Abstraction.Controllers
{
    public class AntiForgeryFormController<T> : MultipartFormController<T> where T : class
    {
        [ValidateJsonAntiForgeryToken]
        public override JsonResult Create(T contentObject)
        {
            return base.Create(contentObject);
        }
        [ValidateJsonAntiForgeryToken]
        public override JsonResult Update(T contentObject)
        {
            return base.Update(contentObject);
        }

        [ValidateJsonAntiForgeryToken]
        public override JsonResult Delete(T contentObject)
        {
            return base.Delete(contentObject);
        }
        [ValidateJsonAntiForgeryToken]
        public async override Task<JsonResult> CreateFileContent(T contentObject)
        {
            return await base.CreateFileContent(contentObject);
        }

        [ValidateJsonAntiForgeryToken]
        public async override Task<JsonResult> UpdateFileContent(T contentObject)
        {
            return await base.UpdateFileContent(contentObject);
        }
    }
}
