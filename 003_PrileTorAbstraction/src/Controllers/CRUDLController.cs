/*
 * Adds a List action to the CRUD controller that returns the matching records together with a
 * total count computed from the same search input. By default both come from the repository's
 * ListTotal and List. Under target redirection they come from the method named in the W-Target
 * header and from that name with "Total" appended.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using PrileTor.Abstraction.Results;
using Newtonsoft.Json;
using System.Data.Entity;

namespace PrileTor.Abstraction.Controllers
{
    public class CRUDLController<T> : CRUDController<T> where T:class
    {
        public CRUDLController() : base()
        {
        }
        public CRUDLController(bool configureTargetRedirection=false) : base(configureTargetRedirection)
        {
        }


        [HttpPost]
        public virtual JsonResult List(WebInput webInput)
        {
            try
            {
                int total = 0;
                List<T> lr = null;
                if (string.IsNullOrEmpty(Request.Headers["W-Target"]) || !m_TargetRedirection)
                {
                    // MethodObject returns object, so the total must be a boxed int; any other
                    // type throws, and the catch returns an error envelope.
                    total = (int)GetRepository().MethodObject(new SearchInput(webInput), "ListTotal");
                    lr = PostList(GetRepository().List(new SearchInput(webInput)));
                }
                else
                {
                    if (m_TargetRedirection)
                    {
                        // For "W-Target: Archived" the count comes from "ArchivedTotal" and the
                        // rows from "Archived", each given its own SearchInput built from the same
                        // request.
                        total = (int)GetRepository().MethodObject(new SearchInput(webInput), Request.Headers["W-Target"] + "Total");
                        lr = PostList((List<T>)GetRepository().MethodObject(new SearchInput(webInput), Request.Headers["W-Target"]));
                    }
                }

                return GetContentListResult(lr, total, null);
            }
            catch (Exception listException)
            {
                // The error reply uses the field "Exception", null contents and a total of 0.
                return GetContentListResultWithException(null, 0, "Exception", listException.Message);

            }
        }

        protected virtual List<T> PostList(List<T> list)
        {
            return list;
        }
    }
}
