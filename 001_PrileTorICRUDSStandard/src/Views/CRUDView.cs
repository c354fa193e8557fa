/*
 * Forwards the results of named-target method calls that a CRUDController reports to view-model
 * listeners, choosing between an object event and a list event. At construction the view
 * subscribes to the controller's OnObject event. On each non-failed result of one of six method
 * types, it scans ResponseTypes for entries whose TargetMethod equals the call's target. For each
 * match it logs a message through the inherited ReportMessage and raises OnListViewModel or
 * OnObjectViewModel. Results whose target matches no entry are dropped.
 */
using System;
using System.Collections.Generic;
using PrileTor.ICRUDS.Standard.Processor;
using PrileTor.ICRUDS.Standard.Model;
using PrileTor.ICRUDS.Standard.Controller;

namespace PrileTor.ICRUDS.Standard.Views
{
    /// <summary>
    /// Inherits processing and message reporting from CRUDProcessor&lt;T&gt;, and adds routing of
    /// controller results to the two view-model events below.
    /// </summary>
    public class CRUDView<T> : CRUDProcessor<T> where T : class
    {
        public event ObjectModelDelegate OnObjectViewModel = null;
        public event ListModelDelegate OnListViewModel = null;
        public delegate void ObjectModelDelegate(object contentObject, EventArgs eventArgs);
        public delegate void ListModelDelegate(object contentList, EventArgs eventArgs);
        /// <summary>
        /// Filled by the caller after construction; nothing is routed while it is empty. Entries
        /// are checked in order, and duplicate targets raise the event once per entry.
        /// </summary>
        public List<ResponseType> ResponseTypes = new List<ResponseType>();

        public CRUDView(CRUDController<T> crudController, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true)
            : base(crudController, controllerType, crudViewModel)
        {
            // With processMethods false the view never subscribes, so neither view-model event
            // fires from controller results.
            if (processMethods)
            {
                crudController.OnObject += new CRUDController<T>.ObjectDelegate(CrudController_OnObject);
            }
        }

        public CRUDView(string ipAddress, string port, string serviceName, string serviceTitle, bool secured, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true)
            : base(ipAddress, port, serviceName, serviceTitle, secured, controllerType, crudViewModel)
        {
            if (processMethods)
            {
                // No controller is passed to this overload, so it subscribes through the
                // m_CRUDController field inherited from the base class.
                this.m_CRUDController.OnObject += new CRUDController<T>.ObjectDelegate(CrudController_OnObject);
            }
        }

        /// <summary>
        /// Runs on whatever thread the controller raises OnObject from, so view-model handlers run
        /// there as well.
        /// </summary>
        private void CrudController_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            // for method results, as the controllers report them; a failure carries no MethodInput
            if (!eventArgs.Exception && (eventArgs.MethodType == MethodType.Method || eventArgs.MethodType == MethodType.MethodObject
                || eventArgs.MethodType == MethodType.MethodCallBack || eventArgs.MethodType == MethodType.MethodObjectCallBack
                || eventArgs.MethodType == MethodType.MethodAsync || eventArgs.MethodType == MethodType.MethodObjectAsync))
            {
                foreach (ResponseType responseType in this.ResponseTypes)
                {
                    // Ordinal, case-sensitive string comparison against the target that the
                    // reporting callback stored in MethodInput.
                    if (responseType.TargetMethod.Equals(eventArgs.MethodInput.Target))
                    {
                        // A result goes to exactly one of the two events per matching entry, so
                        // the same target needs one entry for each shape it should be delivered
                        // as.
                        if (responseType.IsListResponse)
                        {
                            this.ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = "CRUDView notifying CRUDMethod list view model." });
                            this.NotifyViewModelList(contentObject, eventArgs);
                        }
                        // then object response
                        else
                        {
                            //do view model notification here
                            this.ReportMessage(new ActionMessage { Message = "CRUDView notifying CRUDMethod object view model." });
                            this.NotifyViewModelObject(contentObject, eventArgs);
                        }
                    }
                }
            }
        }

        // notify view models
        private void NotifyViewModelObject(object contentObject, MethodEventArgs eventArgs)
        {
            if (this.OnObjectViewModel != null)
            {
                this.OnObjectViewModel(contentObject, eventArgs);
            }
        }
        private void NotifyViewModelList(object contentList, MethodEventArgs eventArgs)
        {
            if (this.OnListViewModel != null)
            {
                this.OnListViewModel(contentList, eventArgs);
            }
        }
    }

    /// <summary>
    /// Maps a method target name to the shape of its result, which decides which view-model event
    /// CRUDView raises.
    /// </summary>
    public class ResponseType
    {
        public string TargetMethod = string.Empty;
        public bool IsListResponse = false;
    }
}
