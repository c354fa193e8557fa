/*
 * Base for typed service clients: it declares the delegate shapes that ServiceClient<T> uses to
 * run its blocking calls through BeginInvoke, and the four events through which progress notes and
 * results reach callers. Subclasses go through the Report methods instead of raising the events
 * themselves.
 */
using System.Collections.Generic;

namespace PrileTor.ICRUDS
{
    public abstract class AbstractServiceClient<T> where T: class
    {
        public string ServiceEntityMessageTitle { get; set; }
        public delegate T CRUDContentDelegate(T contentObject);
        public delegate T CRUDObjectDelegate(object contentObject);
        public delegate object CRUDMethodDelegate(string target);
        public delegate object CRUDMethodObjectDelegate(object contentObject, string target);
        public delegate List<T> CRUDSearchListDelegate(SearchInput searchInput);
        public event ObjectParamDelegate OnMessage;
        public event ObjectDelegate OnObject;
        public event ContentObjectDelegate OnContentObject;
        public event ContentObjectListDelegate OnContentObjectList;
        public delegate void ContentObjectDelegate(T contentObject, MethodEventArgs eventArgs);
        public delegate void ContentObjectListDelegate(List<T> contentObjectList, MethodEventArgs eventArgs);
        public delegate void ObjectDelegate(object contentObject, MethodEventArgs eventArgs);

        /// <summary>
        /// Each Report method uses ?. so raising with no subscribers does nothing, and handlers run
        /// on the calling thread, which for the callbacks in ServiceClient&lt;T&gt; is a
        /// thread-pool thread.
        /// </summary>
        public void ReportMessage(ActionMessage actionMessage)
        {
            OnMessage?.Invoke(actionMessage);
        }
        public void ReportObject(object contentObject, MethodEventArgs methodEventArgs)
        {
            OnObject?.Invoke(contentObject, methodEventArgs);
        }
        public void ReportContentObject(T contentObject, MethodEventArgs methodEventArgs)
        {
            OnContentObject?.Invoke(contentObject, methodEventArgs);
        }
        public void ReportContentObjectList(List<T> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            OnContentObjectList?.Invoke(contentObjectsList, methodEventArgs);
        }
    }
}
