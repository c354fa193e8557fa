/*
 * Authorization filter that rejects a request unless the anti-forgery cookie and the
 * "__RequestVerificationToken" header hold matching tokens. AntiForgery.Validate throws on a
 * missing or mismatched token, which stops the request before the action runs; a missing cookie is
 * passed as null.
 */
using System;
using System.Web;
using System.Web.Helpers;

using System.Web.Mvc;
using AuthorizeAttribute = System.Web.Mvc.AuthorizeAttribute;
using IAuthorizationFilter = System.Web.Mvc.IAuthorizationFilter;

namespace PrileTor.Abstraction
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class ValidateJsonAntiForgeryTokenAttribute : FilterAttribute, IAuthorizationFilter
	{
		public virtual void OnAuthorization(AuthorizationContext filterContext)
		{
			if (filterContext == null)
			{
				throw new ArgumentNullException("filterContext");
			}
			var request = filterContext.HttpContext;
			var cookie = request.Request.Cookies[AntiForgeryConfig.CookieName];
			AntiForgery.Validate(cookie != null ? cookie.Value : null, request.Request.Headers["__RequestVerificationToken"]);
		}
	} 
}
