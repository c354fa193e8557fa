using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// Abstract base that forwards messages, errors and content to subscribers through events.
    /// </summary>
    public abstract class CRUDController<T> : CRUDSController<T>, ICRUD<T>, ICRUDL<T>, ICRUDM<T> where T : class
    {
        public event ObjectParamDelegate OnMessage = null;
        public event ContentObjectDelegate OnExceptionObject = null;

        public void ReportMessage(ActionMessage actionMessage)
        {
            // Without subscribers the message is dropped and nothing is raised.
            if (OnMessage != null)
            {
                OnMessage(actionMessage);
            }
        }

        /// <summary>
        /// The error is passed as an untyped object alongside the given MethodEventArgs.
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

        public void ReportContentObject(object contentObject, MethodEventArgs methodEventArgs)
        {
            if (OnContentObject != null)
            {
                OnContentObject(contentObject, methodEventArgs);
            }
        }

        public void ReportContentObjectList(List<object> contentObjectsList, MethodEventArgs methodEventArgs)
        {
            if (OnContentObjectList != null)
            {
                OnContentObjectList(contentObjectsList, methodEventArgs);
            }
        }

        public CRUDController() : base()
        {
        }
    }
}
