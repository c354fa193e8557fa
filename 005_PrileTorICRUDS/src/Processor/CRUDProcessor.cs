/*
 * Wraps a CRUD controller so that each call first marks a shared ObserverObject view model as
 * busy, sets a status word and reports a progress message, and only then forwards to the wrapped
 * controller. Results come back through the controller's events, which both constructors subscribe
 * to. Each result handler clears the busy flag, sets a status, stores content, an object or errors
 * in the view model, and then raises OnViewModel with it. The view model is the state shared
 * between an outgoing call and the event that later answers it. The processor is itself a
 * CRUDController<T>, so it can stand wherever a controller is expected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PrileTor.ICRUDS.CRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.Model;

namespace PrileTor.ICRUDS.Processor
{
    public class CRUDProcessor<T> : CRUDController<T> where T : class
    {
        /// <summary>
        /// Fixed at construction; CRUDView reads it to decide whether Method results are JSON text
        /// that must be parsed.
        /// </summary>
        public ControllerType ControllerType { get; set; }
        /// <summary>
        /// Every call is forwarded to this controller. It is protected so a subclass can rewire its
        /// OnObject subscription, as CRUDView does.
        /// </summary>
        protected CRUDController<T> m_CRUDController = null;
        private ObserverObject<T> m_CRUDViewModel = null;

        /// <summary>
        /// Raises OnViewModel only when at least one handler is attached; the result handlers below
        /// call it after they have updated the view model.
        /// </summary>
        protected void ReportViewModel(ObserverObject<T> viewModel, EventArgs eventArgs)
        {
            if (OnViewModel != null)
                OnViewModel(viewModel, eventArgs);
        }

        public CRUDController<T> CRUDController
        {
            get { return m_CRUDController; }
        }

        public ObserverObject<T> CRUDViewModel
        {
            get { return m_CRUDViewModel; }
        }

        public event ViewModelDelegate OnViewModel = null;

        public delegate void ViewModelDelegate(object viewModel, EventArgs eventArgs);

        /// <summary>
        /// Uses a controller built by the caller. The six subscriptions connect the controller's
        /// result events to this processor; without them the view model would stay in its
        /// processing state after every call.
        /// </summary>
        public CRUDProcessor(CRUDController<T> crudController, ControllerType controllerType, ObserverObject<T> crudViewModel)
        {
            m_CRUDController = crudController;
            m_CRUDViewModel = crudViewModel;
            this.ControllerType = controllerType;

            m_CRUDController.OnMessage += M_CRUDController_OnMessage;
            m_CRUDController.OnExceptionObject += M_CRUDController_OnExceptionObject;
            m_CRUDController.OnError += M_CRUDController_OnError;
            m_CRUDController.OnObject += M_CRUDController_OnObject;
            m_CRUDController.OnContentObject += M_CRUDController_OnContentObject;
            m_CRUDController.OnContentObjectList += M_CRUDController_OnContentObjectList;
        }

        /// <summary>
        /// Builds the controller from connection settings according to controllerType. The HTTP
        /// client controller takes no protocol, while the service and WCF controllers take the
        /// protocol plus an extra true argument.
        /// </summary>
        public CRUDProcessor(string protocol, string ipAddress, string port, string serviceName, string serviceTitle, bool secured, ControllerType controllerType, ObserverObject<T> crudViewModel)
        {
            if (controllerType == ControllerType.HttpClientController)
                m_CRUDController = new HttpClientController<T>(ipAddress, port, serviceName, serviceTitle, secured);
            else if (controllerType == ControllerType.ServiceController)
                m_CRUDController = new ServiceController<T>(protocol, ipAddress, port, serviceName, serviceTitle, secured, true);
            else if (controllerType == ControllerType.WCFServiceController)
                m_CRUDController = new WCFServiceController<T>(protocol, ipAddress, port, serviceName, serviceTitle, secured, true);
            m_CRUDViewModel = crudViewModel;
            this.ControllerType = controllerType;

            // These are the same subscriptions as in the other constructor, made once the
            // controller exists.
            m_CRUDController.OnMessage += M_CRUDController_OnMessage;
            m_CRUDController.OnExceptionObject += M_CRUDController_OnExceptionObject;
            m_CRUDController.OnError += M_CRUDController_OnError;
            m_CRUDController.OnObject += M_CRUDController_OnObject;
            m_CRUDController.OnContentObject += M_CRUDController_OnContentObject;
            m_CRUDController.OnContentObjectList += M_CRUDController_OnContentObjectList;
        }

        /// <summary>
        /// Each CRUD override follows the same order: set processing, set a status word, report a
        /// message, then forward. The caller receives whatever the controller returns, while the
        /// view model is updated separately when the controller raises a result event.
        /// </summary>
        public override T Create(T contentObject)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("creating");

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor creating content object." });

            return m_CRUDController.Create(contentObject);
        }

        public override T Read(Object id)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("reading");
            // The id is formatted into the message, so for id 42 the text reads "CRUDProcessor
            // reading content (42) object.".
            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor reading content ({0}) object.", id.ToString()) });

            return m_CRUDController.Read(id);
        }

        public override T Update(T contentObject)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("updating");

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor updating content object." });

            return m_CRUDController.Update(contentObject);
        }

        public override T Delete(T contentObject)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("deleting");

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor deleting content object." });

            return m_CRUDController.Delete(contentObject);
        }

        /// <summary>
        /// Each operation has its own status word, so a view can tell which call is in flight until
        /// a result handler replaces the status.
        /// </summary>
        public override List<T> List(SearchInput searchInput)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("listing");
            ReportMessage(new ActionMessage() { Message = "CRUDProcessor listing content objects." });

            return m_CRUDController.List(searchInput);
        }

        /// <summary>
        /// Method and MethodObject share the status "processing", as do the WCF-only methods below.
        /// </summary>
        public override object Method(String target)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return m_CRUDController.Method(target);
        }

        public override object MethodObject(object contentObject, String target)
        {
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return m_CRUDController.MethodObject(contentObject, target);
        }

        public T MethodContent(T contentObject, String target)
        {
            // Works only when the controller is a WCFCRUDController<T>. Any other controller
            // throws InvalidCastException here, before the view model is set busy. The same
            // applies to the four methods below.
            WCFCRUDController<T> wcfController = (WCFCRUDController<T>)m_CRUDController;
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return wcfController.MethodContent(contentObject, target);
        }

        public List<T> MethodContentList(List<T> contentObjects, String target)
        {
            WCFCRUDController<T> wcfController = (WCFCRUDController<T>)m_CRUDController;
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return wcfController.MethodContentList(contentObjects, target);
        }

        public T MethodSearch(SearchInput searchInputObject, String target)
        {
            WCFCRUDController<T> wcfController = (WCFCRUDController<T>)m_CRUDController;
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return wcfController.MethodSearch(searchInputObject, target);
        }

        public List<T> MethodSearchList(SearchInput searchInputObject, String target)
        {
            WCFCRUDController<T> wcfController = (WCFCRUDController<T>)m_CRUDController;
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return wcfController.MethodSearchList(searchInputObject, target);
        }

        public object MethodSearchObject(SearchInput searchInputObject, String target)
        {
            WCFCRUDController<T> wcfController = (WCFCRUDController<T>)m_CRUDController;
            m_CRUDViewModel.SetProcessing(true);
            m_CRUDViewModel.SetStatus("processing");

            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor invoking {0} method.", target) });

            return wcfController.MethodSearchObject(searchInputObject, target);
        }

        /// <summary>
        /// Relays the controller's messages through this processor's own ReportMessage, so the
        /// processor's subscribers see both streams. A parameter that is not an ActionMessage makes
        /// the cast throw.
        /// </summary>
        private void M_CRUDController_OnMessage(object parameter)
        {
            ReportMessage((ActionMessage)parameter);
        }

        /// <summary>
        /// Handles a single content result. On an exception the content is left unchanged and the
        /// exception message is appended as an error with an empty field name.
        /// </summary>
        private void M_CRUDController_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting content object." });

            m_CRUDViewModel.SetProcessing(false);
            m_CRUDViewModel.SetStatus("content");
            if (eventArgs.Exception)
            {
                // Errors accumulate rather than replace: the stored array is copied and one entry
                // is added, so with two stored errors a failure leaves three. A null array starts
                // a new list. The other handlers below follow the same pattern.
                List<ErrorObject> errors = null;
                ErrorObject[] oldErrors = m_CRUDViewModel.GetErrors();
                if (oldErrors != null)
                    errors = new List<ErrorObject>(oldErrors);
                else
                    errors = new List<ErrorObject>();
                errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                m_CRUDViewModel.SetErrors(errors.ToArray());
            }
            else
            {
                m_CRUDViewModel.SetContent(contentObject);
            }
            // Raised only after the view model is updated, so subscribers read the new content or
            // errors.
            ReportViewModel(m_CRUDViewModel, eventArgs);

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting content object complete." });
        }

        private void M_CRUDController_OnContentObjectList(List<T> contentObjects, MethodEventArgs eventArgs)
        {
            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting content objects list." });

            m_CRUDViewModel.SetProcessing(false);
            m_CRUDViewModel.SetStatus("list");
            if (eventArgs.Exception)
            {
                List<ErrorObject> errors = null;
                ErrorObject[] oldErrors = m_CRUDViewModel.GetErrors();
                if (oldErrors != null)
                    errors = new List<ErrorObject>(oldErrors);
                else
                    errors = new List<ErrorObject>();
                errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                m_CRUDViewModel.SetErrors(errors.ToArray());
            }
            else
            {
                // A null list becomes an empty collection, so on success the view model always
                // receives a collection.
                m_CRUDViewModel.SetContentsList(new ObservableCollection<T>(contentObjects == null ? new List<T>() : contentObjects));
            }
            ReportViewModel(m_CRUDViewModel, eventArgs);

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting content objects list complete." });
        }

        /// <summary>
        /// Always records the exception text and the status "exception", but appends that text to
        /// the errors only when eventArgs.Exception is set.
        /// </summary>
        private void M_CRUDController_OnExceptionObject(object contentObject, MethodEventArgs eventArgs)
        {
            ReportMessage(new ActionMessage() { Message = String.Format("CRUDProcessor reporting exception {0}", eventArgs.ExceptionMessage) });

            m_CRUDViewModel.SetProcessing(false);
            m_CRUDViewModel.SetStatus("exception");
            m_CRUDViewModel.SetException(eventArgs.ExceptionMessage);

            if (eventArgs.Exception)
            {
                List<ErrorObject> errors = null;
                ErrorObject[] oldErrors = m_CRUDViewModel.GetErrors();
                if (oldErrors != null)
                    errors = new List<ErrorObject>(oldErrors);
                else
                    errors = new List<ErrorObject>();
                errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                m_CRUDViewModel.SetErrors(errors.ToArray());
            }
            ReportViewModel(m_CRUDViewModel, eventArgs);

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting exception complete." });
        }

        /// <summary>
        /// Results of Method and MethodObject. A CRUDView that processes methods replaces this handler with its own.
        /// </summary>
        protected void M_CRUDController_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            // Stores the object exactly as returned, without parsing it by response type.
            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting object." });

            m_CRUDViewModel.SetProcessing(false);
            m_CRUDViewModel.SetStatus("object");
            if (eventArgs.Exception)
            {
                List<ErrorObject> errors = null;
                ErrorObject[] oldErrors = m_CRUDViewModel.GetErrors();
                if (oldErrors != null)
                    errors = new List<ErrorObject>(oldErrors);
                else
                    errors = new List<ErrorObject>();
                errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                m_CRUDViewModel.SetErrors(errors.ToArray());
            }
            else
            {
                m_CRUDViewModel.SetObject(contentObject);
            }
            ReportViewModel(m_CRUDViewModel, eventArgs);

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting object complete." });
        }

        /// <summary>
        /// Unlike the other handlers, this one replaces the errors outright instead of appending to
        /// them. contentObject must be an ErrorObject[] or null, or the cast throws.
        /// </summary>
        private void M_CRUDController_OnError(object contentObject, MethodEventArgs eventArgs)
        {
            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting errors." });

            m_CRUDViewModel.SetProcessing(false);
            m_CRUDViewModel.SetStatus("error");
            m_CRUDViewModel.SetErrors((ErrorObject[])contentObject);
            ReportViewModel(m_CRUDViewModel, eventArgs);

            ReportMessage(new ActionMessage() { Message = "CRUDProcessor reporting errors complete." });
        }
    }
}
