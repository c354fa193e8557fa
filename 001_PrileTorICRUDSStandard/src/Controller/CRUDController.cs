/*
 * Abstract generic base for controllers over a class type T. It exposes create, read, update,
 * delete, list and named-method operations as virtual methods, plus events through which results,
 * errors, exceptions and messages are pushed to listeners. Each Report method raises its matching
 * event only when at least one handler is attached, so callers can report without checking for
 * subscribers first.
 */
using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard.Controller
{
    public abstract class CRUDController<T> : AbstractController<T>, ICRUD<T>, ICRUDL<T>, ICRUDM<T> where T : class
    {
        /// <summary>
        /// Handlers get the single typed result together with a MethodEventArgs value.
        /// </summary>
        public delegate void ContentObjectDelegate(T contentObject, MethodEventArgs eventArgs);
        public delegate void ContentObjectListDelegate(List<T> contentObjectList, MethodEventArgs eventArgs);
        public delegate void ObjectDelegate(object contentObject, MethodEventArgs eventArgs);
        /// <summary>
        /// OnMessage uses a delegate type declared outside this class and is raised only through
        /// ReportMessage.
        /// </summary>
        public event ObjectParamDelegate OnMessage = null;
        public event ObjectDelegate OnExceptionObject = null;
        public event ObjectDelegate OnError = null;
        public event ObjectDelegate OnObject = null;

        /// <summary>
        /// With no handler attached the message is dropped, and nothing is kept for handlers that
        /// subscribe later.
        /// </summary>
        public void ReportMessage(ActionMessage actionMessage)
        {
            if (OnMessage != null)
            {
                OnMessage(actionMessage);
            }
        }

        /// <summary>
        /// The exception arrives as object, so any payload can be reported, not only Exception
        /// instances.
        /// </summary>
        public void ReportExceptionObject(object exceptionObject, MethodEventArgs methodEventArgs)
        {
            if (OnExceptionObject != null)
            {
                OnExceptionObject(exceptionObject, methodEventArgs);
            }
        }

        public event ContentObjectDelegate OnContentObject = null;
        public event ContentObjectListDelegate OnContentObjectList = null;

        public void ReportError(object contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnError != null)
            {
                OnError(contentObject, methodEventArgs);
            }
        }

        public void ReportObject(object contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnObject != null)
            {
                OnObject(contentObject, methodEventArgs);
            }
        }

        /// <summary>
        /// Typed counterpart of ReportObject: OnContentObject handlers receive T directly, while
        /// OnObject handlers receive object.
        /// </summary>
        public void ReportContentObject(T contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnContentObject != null)
            {
                OnContentObject(contentObject, methodEventArgs);
            }
        }

        /// <summary>
        /// List&lt;T&gt; is a reference type, so every handler gets the same list instance the
        /// caller passed.
        /// </summary>
        public void ReportContentObjectList(List<T> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            if (OnContentObjectList != null)
            {
                OnContentObjectList(contentObjectsList, methodEventArgs);
            }
        }

        public CRUDController() : base()
        {
        }

        /// <summary>
        /// Each operation throws NotImplementedException until a subclass overrides it, so only
        /// overridden operations can be called; the base holds no storage.
        /// </summary>
        public virtual T Create(T contentObject)
        { throw new NotImplementedException(); }
        public virtual T Read(object id)
        { throw new NotImplementedException(); }
        public virtual T Update(T contentObject)
        { throw new NotImplementedException(); }
        public virtual T Delete(T contentObject)
        { throw new NotImplementedException(); }
        public virtual List<T> List(SearchInput searchInput)
        { throw new NotImplementedException(); }
        /// <summary>
        /// The base gives the target string no meaning; Method and MethodObject leave its handling
        /// to subclasses.
        /// </summary>
        public virtual object Method(string target)
        { throw new NotImplementedException(); }
        public virtual object MethodObject(object contentObject, string target)
        { throw new NotImplementedException(); }
    }
}
