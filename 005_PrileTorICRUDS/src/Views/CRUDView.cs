/*
 * Extends the processor with result handling for Method and MethodObject calls made through the
 * HTTP client controller. Unless processMethods is false, the constructors swap the processor's
 * OnObject handler for one that looks up the call's target in ResponseTypes. That handler
 * deserializes the returned JSON string as a list or single-content response, then raises
 * OnListViewModel or OnObjectViewModel before OnViewModel. Results from other controller types are
 * stored as raw objects, as the processor does. Each view also hands itself to its view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.CRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.Model;
using PrileTor.ICRUDS.Processor;
using System.Linq;
using Newtonsoft.Json;

namespace PrileTor.ICRUDS.Views
{
    public class CRUDView<T> : CRUDProcessor<T> where T : class
    {
        /// <summary>
        /// Passes the raw result, not the parsed content, to OnObjectViewModel, and only when it
        /// has a subscriber.
        /// </summary>
        private void ReportViewModelObject(object contentObject, MethodEventArgs eventArgs)
        {
            if (OnObjectViewModel != null)
                OnObjectViewModel(contentObject, eventArgs);
        }

        private void ReportViewModelList(object contentList, MethodEventArgs eventArgs)
        {
            if (OnListViewModel != null)
                OnListViewModel(contentList, eventArgs);
        }

        public event ObjectModelDelegate OnObjectViewModel = null;

        public delegate void ObjectModelDelegate(object contentObject, EventArgs eventArgs);

        public event ListModelDelegate OnListViewModel = null;

        public delegate void ListModelDelegate(object contentList, EventArgs eventArgs);

        /// <summary>
        /// Filled by the caller before methods are invoked. For example, an entry with TargetMethod
        /// "GetAll" and IsListResponse true matches the target "getall", since case is ignored, and
        /// the reply is parsed as a list. When no entry matches, only the busy flag and status
        /// change.
        /// </summary>
        public List<ResponseType> ResponseTypes = new List<ResponseType>();

        public CRUDView(CRUDController<T> crudController, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true)
            : base(crudController, controllerType, crudViewModel)
        {
            // When false, the processor's own handler takes Method and MethodObject results,
            // without parsing them by ResponseType.
            if (processMethods)
            {
                // The base constructor has already subscribed the processor's handler, so it is
                // removed first; otherwise both handlers would run for every object result.
                crudController.OnObject -= M_CRUDController_OnObject;
                crudController.OnObject += CrudController_OnObject;
            }
            // Gives the view model a reference to this view once the handler wiring is in place.
            crudViewModel.SetCRUDView(this);
        }

        public CRUDView(string protocol, string ipAddress, string port, string serviceName, string serviceTitle, bool secured, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true)
            : base(protocol, ipAddress, port, serviceName, serviceTitle, secured, controllerType, crudViewModel)
        {
            if (processMethods)
            {
                // Here the controller was created by the base constructor, so it is reached
                // through the protected field.
                base.m_CRUDController.OnObject -= M_CRUDController_OnObject;
                base.m_CRUDController.OnObject += CrudController_OnObject;
            }
            crudViewModel.SetCRUDView(this);
        }

        private void CrudController_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            CRUDViewModel.SetProcessing(false);
            CRUDViewModel.SetStatus("object");
            // Only the HTTP client path parses replies. On that path, results of other MethodTypes
            // cause nothing beyond the status change.
            if (ControllerType == ControllerType.HttpClientController)
            {
                if (eventArgs.MethodType == MethodType.Method || eventArgs.MethodType == MethodType.MethodObject)
                {
                    foreach (ResponseType responseType in ResponseTypes)
                    {
                        // Every matching entry is processed, so two entries with the same target
                        // handle one reply twice.
                        if (responseType.TargetMethod.Equals(eventArgs.MethodInput.Target, StringComparison.OrdinalIgnoreCase))
                        {
                            if (responseType.IsListResponse)
                            {
                                ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "CRUDView reporting CRUDMethod list view model." });
                                if (eventArgs.Exception)
                                {
                                    List<ErrorObject> errors = null;
                                    ErrorObject[] oldErrors = CRUDViewModel.GetErrors();
                                    if (oldErrors != null)
                                        errors = new List<ErrorObject>(oldErrors);
                                    else
                                        errors = new List<ErrorObject>();
                                    errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                                    CRUDViewModel.SetErrors(errors.ToArray());
                                }
                                else
                                {
                                    // The reply is expected as a JSON string. Its contents fill
                                    // the view model's list, while list subscribers receive the
                                    // original string.
                                    CRUDSContentListResponse<T> content = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>((string)contentObject);
                                    CRUDViewModel.SetContentsList(new ObservableCollection<T>(content.contents));
                                    ReportViewModelList(contentObject, eventArgs);
                                }
                                ReportViewModel(CRUDViewModel, eventArgs);
                                ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "CRUDView reporting CRUDMethod list view model complete." });
                            }
                            else
                            {
                                ReportMessage(new ActionMessage() { Message = "CRUDView reporting CRUDMethod object view model." });
                                if (eventArgs.Exception)
                                {
                                    List<ErrorObject> errors = null;
                                    ErrorObject[] oldErrors = CRUDViewModel.GetErrors();
                                    if (oldErrors != null)
                                        errors = new List<ErrorObject>(oldErrors);
                                    else
                                        errors = new List<ErrorObject>();
                                    errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                                    CRUDViewModel.SetErrors(errors.ToArray());
                                }
                                else
                                {
                                    // A single-content reply sets the view model's content from
                                    // the parsed content field.
                                    CRUDSContentResponse<T> content = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>((string)contentObject);
                                    CRUDViewModel.SetContent(content.content);
                                    ReportViewModelObject(contentObject, eventArgs);
                                }
                                ReportViewModel(CRUDViewModel, eventArgs);
                                ReportMessage(new ActionMessage() { Message = "CRUDView reporting CRUDMethod object view model complete." });
                            }
                        }
                    }
                }
            }
            else
            {
                // Controllers other than the HTTP client fall back to storing the raw object,
                // matching the processor's own handler.
                ReportMessage(new ActionMessage() { Message = "CRUDView reporting object." });
                if (eventArgs.Exception)
                {
                    List<ErrorObject> errors = null;
                    ErrorObject[] oldErrors = CRUDViewModel.GetErrors();
                    if (oldErrors != null)
                        errors = new List<ErrorObject>(oldErrors);
                    else
                        errors = new List<ErrorObject>();
                    errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
                    CRUDViewModel.SetErrors(errors.ToArray());
                }
                else
                {
                    CRUDViewModel.SetObject(contentObject);
                }
                ReportViewModel(CRUDViewModel, eventArgs);
                ReportMessage(new ActionMessage() { Message = "CRUDView reporting object complete." });
            }
        }
    }

    /// <summary>
    /// Maps a method target name to the shape of its JSON reply, as read by
    /// CrudController_OnObject.
    /// </summary>
    public class ResponseType
    {
        public string TargetMethod = string.Empty;
        public bool IsListResponse = false;
    }
}
