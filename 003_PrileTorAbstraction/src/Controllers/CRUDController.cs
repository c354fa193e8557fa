/*
 * Provides JSON create, read, update and delete actions over a CRUDLMRepository that a subclass
 * supplies through GetRepository. Each write action validates the bound model, runs a Pre hook,
 * calls the repository, runs a Post hook on the result and wraps it with GetContentObjectResult. A
 * validation failure returns the unsaved object with one ErrorObject per ModelState message, and
 * an exception returns null content with an "exception" error. When redirection is enabled and a
 * W-Target header is present, MethodObject is called with that header as the method name instead.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Helpers;
using PrileTor.CRUDS.Repository; 
using PrileTor.ICRUDS;
using System.IO;
using PrileTor.Abstraction.Results;
using Newtonsoft.Json;
using System.Data.Entity;

namespace PrileTor.Abstraction.Controllers
{
    public class CRUDController<T> : ContentController<T> where T : class
    {
        /// <summary>
        /// Off by default; only when true can a W-Target header change which repository method
        /// runs.
        /// </summary>
        protected bool m_TargetRedirection = false;
        protected DbContext m_DBContext = null;
        protected CRUDLMRepository<T> m_CRUDLMRepository = null;
        /// <summary>
        /// GetDBContext and GetRepository are virtual calls made from the constructor, so overrides
        /// run before any derived constructor body and must not depend on fields that body sets.
        /// </summary>
        public CRUDController() : base()
        {
            // The default GetDBContext returns this same field, which is still null here, so the
            // context stays null unless a subclass overrides it.
            m_DBContext = GetDBContext();
            m_CRUDLMRepository = GetRepository();
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the context and repository are set up
        /// before the flag is stored.
        /// </summary>
        public CRUDController(bool configureTargetRedirection = false) : this()
        {
            m_TargetRedirection = configureTargetRedirection;
        }

        protected virtual DbContext GetDBContext()
        {
            return m_DBContext;
        }

        /// <summary>
        /// There is no default repository. The actions call GetRepository() on every request
        /// instead of using the cached field, so a subclass must override this; otherwise the call
        /// on null throws and the action returns its "exception" envelope.
        /// </summary>
        protected virtual CRUDLMRepository<T> GetRepository()
        {
            return null;
        }

        /// <summary>
        /// Flattens every ModelState entry into one ErrorObject per message, keyed by the property
        /// name; for example, two messages on "Email" give two entries.
        /// </summary>
        protected virtual JsonResult GetModelStateResultObject(T contentObject, ModelStateDictionary modelStateErrors)
        {
            var errors = new List<ErrorObject>();
            foreach (var entry in modelStateErrors)
            {
                foreach(var e in entry.Value.Errors)
                {
                    errors.Add(new ErrorObject(entry.Key, e.ErrorMessage));
                }
            }
            return GetContentObjectResult(contentObject, errors);
        }

        /// <summary>
        /// Hook for subclasses to adjust the bound object before it reaches the repository; the
        /// object it returns is the one that gets saved.
        /// </summary>
        protected virtual T PreCreate(T contentObject)
        {
            return contentObject;
        }


        [HttpPost]
        public virtual JsonResult Create(T contentObject)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    contentObject = PreCreate(contentObject);
                    // The standard Create runs when the header is missing or empty, or when
                    // redirection is off. Otherwise the header names the method: "W-Target:
                    // Approve" calls MethodObject(contentObject, "Approve") and casts its result
                    // to T.
                    if (string.IsNullOrEmpty(Request.Headers["W-Target"]) || !m_TargetRedirection)
                    {
                        contentObject=GetRepository().Create(contentObject); 
                    }
                    else
                    {
                        if (m_TargetRedirection)
                        {
                            // If the named method returns something other than T, the cast throws,
                            // and the catch below turns that into an error reply.
                            contentObject = (T)GetRepository().MethodObject(contentObject, Request.Headers["W-Target"]);
                        }
                    }
                    // The Post hook sees the object returned by the repository, not the one that
                    // was posted.
                    contentObject = PostCreate(contentObject);
                    return GetContentObjectResult(contentObject, null);
                }
                else
                {
                    List<ErrorObject> errors = new List<ErrorObject>();
                    foreach (string key in ModelState.Keys)
                    {
                        if (ModelState[key].Errors.Count > 0)
                        {
                            foreach (var error in ModelState[key].Errors)
                            {
                                errors.Add(new ErrorObject(key, error.ErrorMessage));
                            }
                        }
                    }

                    // The posted object is returned unchanged alongside the errors, so the client
                    // gets its input back.
                    return GetContentObjectResult(contentObject, errors);
                }
            }
            catch (Exception ecreate)
            {

                // The exception message is sent to the client as the only error, under the field
                // "exception", with null content.
                return GetContentObjectResultWithException(null, "exception", ecreate.Message);
            }
        }

        protected virtual T PostCreate(T contentObject)
        {
            return contentObject;
        }

        /// <summary>
        /// Read does no model validation; the id string goes straight to the repository or, with a
        /// W-Target header, to the named method.
        /// </summary>
        [HttpGet]
        public virtual JsonResult Read(string id)
        {
            try
            {
                T contentObject = null;
                if (string.IsNullOrEmpty(Request.Headers["W-Target"]) || !m_TargetRedirection)
                {
                    contentObject = GetRepository().Read(id);
                }
                else
                {
                    if (m_TargetRedirection)
                    {
                        contentObject = (T)GetRepository().MethodObject(id, Request.Headers["W-Target"]);
                    }
                }
                // PostRead runs on both paths, so overrides also see results from targeted
                // methods.
                contentObject = PostRead(contentObject);
                return GetContentObjectResult(contentObject, null);
            }
            catch (Exception e)
            {

                return GetContentObjectResultWithException(null, "exception", e.Message);
            }
        }

        protected virtual T PostRead(T contentObject)
        {
            return contentObject;
        }

        protected virtual T PreUpdate(T contentObject)
        {
            return contentObject;
        }

        [HttpPost]
        public virtual JsonResult Update(T contentObject)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    contentObject = PreUpdate(contentObject);
                    if (string.IsNullOrEmpty(Request.Headers["W-Target"]) || !m_TargetRedirection)
                    {
                        // Uses the same routing as Create, with the repository's Update as the
                        // standard operation.
                        contentObject = GetRepository().Update(contentObject);
                    }
                    else
                    {
                        if (m_TargetRedirection)
                        {
                            contentObject = (T)GetRepository().MethodObject(contentObject, Request.Headers["W-Target"]);
                        }
                    }
                    contentObject = PostUpdate(contentObject);
                    return GetContentObjectResult(contentObject, null);
                }
                else
                {
                    List<ErrorObject> errors = new List<ErrorObject>();
                    foreach (string key in ModelState.Keys)
                    {
                        if (ModelState[key].Errors.Count > 0)
                        {
                            foreach (var error in ModelState[key].Errors)
                            {
                                errors.Add(new ErrorObject(key, error.ErrorMessage));
                            }
                        }
                    }

                    return GetContentObjectResult(contentObject, errors);
                }
            }
            catch (Exception eupdate)
            {

                return GetContentObjectResultWithException(null, "exception", eupdate.Message);
            }
        }

        protected virtual T PostUpdate(T contentObject)
        {
            return contentObject;
        }

        protected virtual T PreDelete(T contentObject)
        {
            return contentObject;
        }

        [HttpPost]
        public virtual JsonResult Delete(T contentObject)
        {
            try
            {
                // Delete is also model-validated, so a posted object that breaks its validation
                // rules is not deleted and its errors are returned instead.
                if (ModelState.IsValid)
                {
                    contentObject = PreDelete(contentObject);
                    if (string.IsNullOrEmpty(Request.Headers["W-Target"]) || !m_TargetRedirection)
                    {
                        // The repository's Delete result becomes the reply content after
                        // PostDelete.
                        contentObject = GetRepository().Delete(contentObject);
                    }
                    else
                    {
                        if (m_TargetRedirection)
                        {
                            contentObject = (T)GetRepository().MethodObject(contentObject, Request.Headers["W-Target"]);
                        }
                    }
                    contentObject = PostDelete(contentObject);
                    return GetContentObjectResult(contentObject, null);
                }
                else
                {
                    List<ErrorObject> errors = new List<ErrorObject>();
                    foreach (string key in ModelState.Keys)
                    {
                        if (ModelState[key].Errors.Count > 0)
                        {
                            foreach (var error in ModelState[key].Errors)
                            {
                                errors.Add(new ErrorObject(key, error.ErrorMessage));
                            }
                        }
                    }

                    return GetContentObjectResult(contentObject, errors);
                }
            }
            catch (Exception edelete)
            {

                return GetContentObjectResultWithException(null, "exception", edelete.Message);
            }
        }

        protected virtual T PostDelete(T contentObject)
        {
            return contentObject;
        }
    }
}
