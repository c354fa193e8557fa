/*
 * Serves the Item CRUD web back end through ASP.NET MVC. Global maps the default route and sends
 * every routed request through FastCgiRouteHandler, which wraps the context and request so the
 * anti-forgery header is found under its underscore name. Both controllers store items through
 * ItemRepository, whose static row dictionary keeps items in memory across requests, and both save
 * uploaded file names through SaveFileContent. ItemsController derives from FlexController.
 * SecureItemsController derives from AntiForgeryFormController and adds a Token action that hands
 * out the anti-forgery cookie and form token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.Routing;
using MemoryDatabase;
using PrileTor.Abstraction.Controllers;
using PrileTor.CRUDS.Repository;

namespace Web
{
    public class Global : HttpApplication
    {
        protected void Application_Start()
        {
            // id is optional, so both Items/Token and Items/Read/10 match; replacing the handler
            // puts every routed request through the FastCGI wrapping.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { id = UrlParameter.Optional }).RouteHandler = new FastCgiRouteHandler();
        }
    }

    /// <summary>
    /// FastCGI hands the request headers over as CGI variables, where '-' and '_' are one, and
    /// Mono's FastCGI server gives each '_' back as '-'. This gives the anti-forgery header its name back.
    /// </summary>
    public class FastCgiRouteHandler : MvcRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Builds a new RequestContext over HttpContext.Current wrapped in FastCgiContext,
            // keeping the route data, so MVC reads the request through FastCgiRequest.
            return base.GetHttpHandler(new RequestContext(new FastCgiContext(HttpContext.Current), requestContext.RouteData));
        }

        private class FastCgiContext : HttpContextWrapper
        {
            private readonly HttpRequestBase request;

            public FastCgiContext(HttpContext context) : base(context)
            {
                // One wrapped request per context, so every read of Request gets the same
                // corrected headers.
                request = new FastCgiRequest(context.Request);
            }

            public override HttpRequestBase Request
            {
                get { return request; }
            }
        }

        private class FastCgiRequest : HttpRequestWrapper
        {
            private readonly NameValueCollection headers;

            public FastCgiRequest(HttpRequest request) : base(request)
            {
                // A copy of the headers, so the added name changes only this wrapper's collection,
                // not the request's own.
                headers = new NameValueCollection(request.Headers);
                // A token sent as __RequestVerificationToken comes in as
                // --RequestVerificationToken; its value is added under the underscore name, and
                // the dash entry stays.
                if (headers["--RequestVerificationToken"] != null)
                    headers["__RequestVerificationToken"] = headers["--RequestVerificationToken"];
            }

            public override NameValueCollection Headers
            {
                get { return headers; }
            }
        }
    }

    public class Item
    {
        public int Id { get; set; }
        [Required]
        [StringLength(20)]
        public string Name { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// "text" picks the text-output form of the Flex spec; otherwise the field-list form.
        /// </summary>
        public string Layout { get; set; }

        public string GetFlex()
        {
            // Only the exact string "text" picks the first spec; null or any other value gives the
            // second.
            return Layout == "text" ? "Id,a10_ is a11_,text-output,string,,,,,,,Id,Name" : "fieldId,fieldName,object,item,,,,,,,Name,FileName";
        }
    }

    public class ItemRepository : EntityRepository<Item>
    {
        /// <summary>
        /// Static, so every new repository a controller builds reads and writes the same rows;
        /// these rows are separate from the WCF back end's rows.
        /// </summary>
        private static readonly IDictionary<Type, IList> rows = new Dictionary<Type, IList>();

        public ItemRepository() : base(new MemoryDbContext(rows, typeof(Item)), "", false)
        {
        }

        protected override object GetTypedKey(object key)
        {
            // Item.Id is an int, so a key such as "10" becomes 10 here; an id that is not a number
            // makes Convert throw.
            return Convert.ToInt32(key);
        }

        /// <summary>
        /// Stores the item with the name of its uploaded file, as a new row or over the stored one.
        /// </summary>
        public static Item SaveFileContent(CRUDLMRepository<Item> repository, Item item, string fileName, bool stored)
        {
            item.FileName = fileName;
            // stored chooses the call: true overwrites through Update and false adds through
            // Create; the result is whatever the repository returns.
            return stored ? repository.Update(item) : repository.Create(item);
        }
    }

    public class ItemsController : FlexController<Item>
    {
        public ItemsController()
        {
            m_TargetRedirection = true;
        }

        protected override CRUDLMRepository<Item> GetRepository()
        {
            // When no repository is held, each call makes a new ItemRepository; because the rows
            // are static, these repositories see the same data.
            return m_CRUDLMRepository ?? new ItemRepository();
        }

        protected override bool SaveFileRecord(object recordId, string fileName)
        {
            // A null file name returns false without a read; an id with no stored item also gives
            // false, because Read gives null.
            Item item = fileName == null ? null : GetRepository().Read(recordId);
            if (item == null)
                return false;
            item.FileName = fileName;
            // Success is judged only by Update returning an item.
            return GetRepository().Update(item) != null;
        }

        protected override async Task<Item> SaveNewFileContent(Item contentObject, string fileName)
        {
            // Nothing is awaited, so the method runs synchronously and hands back an already
            // finished task.
            return ItemRepository.SaveFileContent(GetRepository(), contentObject, fileName, false);
        }

        protected override async Task<Item> SaveExistingFileContent(Item contentObject, string fileName)
        {
            return ItemRepository.SaveFileContent(GetRepository(), contentObject, fileName, true);
        }
    }

    public class SecureItemsController : AntiForgeryFormController<Item>
    {
        protected override CRUDLMRepository<Item> GetRepository()
        {
            return m_CRUDLMRepository ?? new ItemRepository();
        }

        protected override async Task<Item> SaveNewFileContent(Item contentObject, string fileName)
        {
            return ItemRepository.SaveFileContent(GetRepository(), contentObject, fileName, false);
        }

        protected override async Task<Item> SaveExistingFileContent(Item contentObject, string fileName)
        {
            return ItemRepository.SaveFileContent(GetRepository(), contentObject, fileName, true);
        }

        /// <summary>
        /// Sets the anti-forgery cookie and answers the token to send as __RequestVerificationToken.
        /// </summary>
        public JsonResult Token()
        {
            string cookieToken, formToken;
            // Passing null as the old cookie token makes GetTokens issue a new cookie token along
            // with the form token.
            AntiForgery.GetTokens(null, out cookieToken, out formToken);
            // Uses the configured cookie name so that anti-forgery validation looks up this
            // cookie.
            Response.Cookies.Add(new HttpCookie(AntiForgeryConfig.CookieName, cookieToken));
            // AllowGet is needed because MVC refuses to return JSON to a GET request by default.
            return Json(formToken, JsonRequestBehavior.AllowGet);
        }
    }
}
