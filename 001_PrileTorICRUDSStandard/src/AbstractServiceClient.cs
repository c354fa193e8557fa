/*
 * Generic abstract base for service clients working on a reference type T. It declares the
 * delegate signatures that subclasses and callers use for CRUD calls, searches and callbacks. It
 * also declares four events, each paired with a public Report method that raises it, so subclasses
 * can push messages, raw objects, typed objects or lists of T to whatever subscribers are
 * attached.
 */
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard
{
    /// <summary>
    /// ContentObject Service
    ///     Client - for the Web, NetTcp, or Http service    
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractServiceClient<T> where T : class
    {
        public string ServiceEntityMessageTitle { get; set; }

        #region Delegates
        public delegate T EmptyCRUDContentDelegate();
        public delegate T EmptyCRUDContentMethodDelegate(string target);
        public delegate List<T> EmptyCRUDListDelegate();
        public delegate List<T> EmptyCRUDListMethodDelegate(string target);

        /// <summary>
        /// Takes an untyped object but still returns T, unlike CRUDContentDelegate below, which
        /// takes T.
        /// </summary>
        public delegate T CRUDObjectDelegate(object contentObject);

        public delegate T CRUDContentDelegate(T contentObject);
        public delegate List<T> CRUDSearchListDelegate(SearchInput searchInput);

        /// <summary>
        /// Both this and the next delegate take only a target string and return an untyped object.
        /// </summary>
        public delegate object EmptyCRUDMethodDelegate(string target);
        public delegate object CRUDMethodDelegate(string target);
        public delegate object CRUDMethodObjectDelegate(object contentObject, string target);

        public delegate void ObjectDelegate(object contentObject, MethodEventArgs eventArgs);
        public delegate void ContentObjectDelegate(T contentObject, MethodEventArgs eventArgs);
        public delegate void ContentObjectListDelegate(List<T> contentObjectList, MethodEventArgs eventArgs);
        #endregion

        #region Events

        public event ObjectParamDelegate OnMessage = null;
        /// <summary>
        /// The event is raised only when a handler is attached, which avoids a
        /// NullReferenceException; with no subscribers the message is dropped. The other Report
        /// methods follow the same rule.
        /// </summary>
        public void ReportMessage(ActionMessage actionMessage)
        {
            if (OnMessage != null)
            {
                OnMessage(actionMessage);
            }
        }

        public event ObjectDelegate OnObject = null;
        public void ReportObject(object contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnObject != null)
            {
                OnObject(contentObject, methodEventArgs);
            }
        }
        public event ContentObjectDelegate OnContentObject = null;
        public void ReportContentObject(T contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnContentObject != null)
            {
                OnContentObject(contentObject, methodEventArgs);
            }
        }

        public event ContentObjectListDelegate OnContentObjectList = null;
        public void ReportContentObjectList(List<T> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            if (OnContentObjectList != null)
            {
                OnContentObjectList(contentObjectsList, methodEventArgs);
            }
        }

        #endregion
    }
}
