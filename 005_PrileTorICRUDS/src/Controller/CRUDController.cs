using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Controller
{
    /// <summary>
    /// CRUD controller base
    /// </summary>
    /// <typeparam name="T">Content</typeparam>
    public abstract class CRUDController<T> : AbstractController<T>, ICRUD<T>, ICRUDL<T>, ICRUDM<T> where T : class
    {
        /// <summary>
        /// Content object delegate
        /// </summary>
        /// <param name="contentObject">Content object</param>
        public delegate void ContentObjectDelegate(T contentObject, MethodEventArgs eventArgs);
        /// <summary>
        /// Content object list delegate
        /// </summary>
        /// <param name="contentObjectList">Content object list</param>
        public delegate void ContentObjectListDelegate(List<T> contentObjectList, MethodEventArgs eventArgs);
        /// <summary>
        /// Content object delegate
        /// </summary>
        /// <param name="contentObject">Content object</param>
        public delegate void ObjectDelegate(object contentObject, MethodEventArgs eventArgs);
        /// <summary>
        /// Message event
        /// </summary>
        public event ObjectParamDelegate OnMessage = null;
        /// <summary>
        /// Exception object event
        /// </summary>
        public event ObjectDelegate OnExceptionObject = null;
        /// <summary>
        /// Error object event
        /// </summary>
        public event ObjectDelegate OnError = null;
        /// <summary>
        /// Object event
        /// </summary>
        public event ObjectDelegate OnObject = null;
        /// <summary>
        /// Content object event
        /// </summary>
        public event ContentObjectDelegate OnContentObject = null;
        /// <summary>
        /// Content object List event
        /// </summary>
        public event ContentObjectListDelegate OnContentObjectList = null;
        /// <summary>
        /// Base for controllers. The CRUD methods throw NotImplementedException until a subclass
        /// overrides them, and results reach listeners through the Report methods and their events.
        /// </summary>
        public CRUDController() { }
        /// <summary>
        /// Report message function
        /// </summary>
        /// <param name="actionMessage">Action message</param>
        public void ReportMessage(ActionMessage actionMessage)
        {
            // The events stay null until something subscribes, and the null-conditional call makes
            // every Report method a no-op without subscribers. OnMessage receives an ActionMessage
            // passed as object.
            OnMessage?.Invoke(actionMessage);
        }
        /// <summary>
        /// Report exception object function
        /// </summary>
        /// <param name="exceptionObject">Exception object</param>
        public void ReportExceptionObject(Object exceptionObject, MethodEventArgs methodEventArgs)
        {
            // When raised by the HTTP controller, the object is the raw failed response text
            // wrapped in a CRUDSObjectResponse.
            OnExceptionObject?.Invoke(exceptionObject, methodEventArgs);
        }
        /// <summary>
        /// Report error function
        /// </summary>
        /// <param name="contentObject">Content object</param>
        public void ReportError(Object contentObject, MethodEventArgs methodEventArgs)
        {
            // The object passed is whatever the caller reports. The HTTP controller passes the
            // ErrorObject array from a response.
            OnError?.Invoke(contentObject, methodEventArgs);
        }
        /// <summary>
        /// Report object function
        /// </summary>
        /// <param name="contentObject"></param>
        public void ReportObject(Object contentObject, MethodEventArgs methodEventArgs)
        {
            // In the HTTP controller this receives the raw reply text of Method and MethodObject
            // calls.
            OnObject?.Invoke(contentObject, methodEventArgs);
        }
        /// <summary>
        /// Report content object function
        /// </summary>
        /// <param name="contentObject"></param>
        public void ReportContentObject(T contentObject, MethodEventArgs methodEventArgs)
        {
            // Content may be null when a response carries neither content nor errors.
            OnContentObject?.Invoke(contentObject, methodEventArgs);
        }
        /// <summary>
        /// Report content object list function
        /// </summary>
        /// <param name="contentObjectsList"></param>
        public void ReportContentObjectList(List<T> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            // The list is passed on as deserialized, not copied. It may be null if the response
            // had no contents field.
            OnContentObjectList?.Invoke(contentObjectsList, methodEventArgs);
        }
        /// <summary>
        /// Create method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public virtual T Create(T contentObject)
        { throw new NotImplementedException(); }
        /// <summary>
        /// Read method
        /// </summary>
        /// <param name="id">Content id input</param>
        /// <returns>Content object</returns>
        public virtual T Read(Object id)
        { throw new NotImplementedException(); }
        /// <summary>
        /// Update method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public virtual T Update(T contentObject)
        { throw new NotImplementedException(); }
        /// <summary>
        /// Delete method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public virtual T Delete(T contentObject)
        { throw new NotImplementedException(); }
        /// <summary>
        /// List method
        /// </summary>
        /// <param name="searchInput">search input</param>
        /// <returns>Contents object list</returns>
        public virtual List<T> List(SearchInput searchInput)
        { throw new NotImplementedException(); }
        /// <summary>
        /// Method for calling method (http post)
        /// </summary>
        /// <param name="target">Target object</param>
        /// <returns>Content object</returns>
        public virtual Object Method(string target)
        { throw new NotImplementedException(); }
        /// <summary>
        /// Method for calling method (http post)
        /// </summary>
        /// <param name="contentObject">Content object</param>
        /// <param name="target">Target object</param>
        /// <returns>Content object</returns>
        public virtual Object MethodObject(Object contentObject, string target)
        { throw new NotImplementedException(); }
    }
}
