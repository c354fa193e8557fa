/*
 * Generic view layer that turns controller callbacks into view-model updates. A constructor
 * optionally subscribes CrudController_OnObject to the controller's OnObject event and registers
 * itself with the view model through SetCRUDView. For the HTTP empty client controller, each
 * EmptyMethod result is matched by target name against ResponseTypes, and its JSON text is parsed
 * into either a list or a single-content response for the view model. For other controller types
 * the raw object is stored. Failures are appended to the view model's error array, and every
 * matched result ends with ReportViewModel.
 */
using System.Collections.Generic;
using PrileTor.ICRUDS.Standard.CRUDS;
using PrileTor.ICRUDS.Standard.Controller;
using PrileTor.ICRUDS.Standard.Model;
using PrileTor.ICRUDS.Standard.Processor;
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace PrileTor.ICRUDS.Standard.Views
{

    public class EmptyCRUDView<T> : EmptyCRUDProcessor<T> where T : class
    {
        #region Properties

        /// <summary>
        /// Must be filled before responses arrive. A target with no entry is ignored once
        /// processing and status are reset, and a target listed twice is processed twice.
        /// </summary>
        public List<ResponseType> ResponseTypes = new List<ResponseType>();

        #endregion

        #region Delegates
        /// <summary>
        /// Parameters are typed as EventArgs, but the Report methods below always pass a
        /// MethodEventArgs.
        /// </summary>
        public delegate void ObjectModelDelegate(object contentObject, EventArgs eventArgs);
        public delegate void ListModelDelegate(object contentList, EventArgs eventArgs);
        #endregion

        #region Events
        public event ObjectModelDelegate OnObjectViewModel = null;
        private void ReportViewModelObject(object contentObject, MethodEventArgs eventArgs)
        {
            if (OnObjectViewModel != null)
            {
                OnObjectViewModel(contentObject, eventArgs);
            }
        }

        public event ListModelDelegate OnListViewModel = null;
        private void ReportViewModelList(object contentList, MethodEventArgs eventArgs)
        {
            if (OnListViewModel != null)
            {
                OnListViewModel(contentList, eventArgs);
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// With processMethods false the handler is never attached, so this view only registers
        /// with the view model and controller results never reach CrudController_OnObject.
        /// </summary>
        public EmptyCRUDView(EmptyCRUDController<T> crudController, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true) : base(crudController, controllerType, crudViewModel)
        {
            if (processMethods)
            {
                crudController.OnObject += this.CrudController_OnObject;
            }
            crudViewModel.SetCRUDView(this);
        }

        public EmptyCRUDView(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, ControllerType controllerType, ObserverObject<T> crudViewModel, bool processMethods = true) : base(protocol, ipAddress, port, serviceUri, serviceTitle, secured, controllerType, crudViewModel)
        {
            if (processMethods)
            {
                // Uses the inherited controller field rather than a parameter, because this
                // constructor receives only connection settings.
                this.m_EmptyCRUDController.OnObject += this.CrudController_OnObject;
            }
            crudViewModel.SetCRUDView(this);
        }

        #endregion

        #region control view model

        private void CrudController_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            // Done before any branch, so processing ends and status becomes "object" even when no
            // ResponseType matches or the result is an error.
            CRUDViewModel.SetProcessing(false);
            CRUDViewModel.SetStatus("object");

            // Only this controller type is parsed as JSON here; every other type goes to the
            // raw-object branch at the end.
            if (this.ControllerType == ControllerType.HttpEmptyClientController)
            {
                // Results with any other MethodType from this controller change nothing in the
                // view model beyond the two calls above.
                if (eventArgs.MethodType == MethodType.EmptyMethod)
                {
                    foreach (ResponseType responseType in ResponseTypes)
                    {
                        // Target names match case-insensitively: a ResponseType for "getItems"
                        // handles a target "GETITEMS".
                        if (responseType.TargetMethod.Equals(eventArgs.MethodInput.Target, StringComparison.OrdinalIgnoreCase))
                        {
                            // process the contentObject string into a jobject
                            if (responseType.IsListResponse)
                            {
                                // process the contents of the Method
                                // Add this to the message event.
                                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.List, Message = string.Format("EmptyCRUDView reporting CRUDMethod list view model.") });

                                // Errors accumulate: existing errors are copied and one entry with
                                // an empty field and the exception message is appended, so two
                                // earlier errors become three. A null array from GetErrors starts
                                // a fresh list. The same merge is repeated in the other two
                                // branches.
                                if (eventArgs.Exception)
                                {
                                    List<ErrorObject> errorObjects = null;
                                    ErrorObject[] errors = CRUDViewModel.GetErrors();
                                    if (errors != null)
                                    {
                                        errorObjects = new List<ErrorObject>(errors);
                                    }
                                    else
                                    {
                                        errorObjects = new List<ErrorObject>();
                                    }

                                    errorObjects.Add(
                                        new ErrorObject { field = "", defaultMessage = eventArgs.ExceptionMessage }
                                    );

                                    CRUDViewModel.SetErrors(
                                        errorObjects.ToArray()
                                    );

                                }
                                else
                                {
                                    // The cast requires contentObject to be a string. The ??
                                    // covers a body of JSON null, and a missing contents array
                                    // becomes an empty collection, though ReportViewModelList
                                    // still receives the null contents.
                                    var eC = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>((string)contentObject) ?? new CRUDSContentListResponse<T>();
                                    CRUDViewModel.SetContentsList(new ObservableCollection<T>(eC.contents==null ? new List<T>() : eC.contents));
                                    ReportViewModelList(eC.contents, eventArgs);
                                }
                                // Raised on both the error and success paths, so listeners refresh
                                // either way.
                                ReportViewModel(CRUDViewModel, eventArgs);

                                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.List, Message = string.Format("EmptyCRUDView reporting CRUDMethod list view model complete.") });
                            }
                            else
                            {
                                // process the contents of the Method


                                // Add this to the message event.
                                ReportMessage(new ActionMessage { Message = string.Format("EmptyCRUDView reporting CRUDMethod object view model.") });

                                if (eventArgs.Exception)
                                {
                                    List<ErrorObject> errorObjects = null;
                                    ErrorObject[] errors = CRUDViewModel.GetErrors();
                                    if (errors != null)
                                    {
                                        errorObjects = new List<ErrorObject>(errors);
                                    }
                                    else
                                    {
                                        errorObjects = new List<ErrorObject>();
                                    }

                                    errorObjects.Add(
                                        new ErrorObject { field = "", defaultMessage = eventArgs.ExceptionMessage }
                                    );

                                    CRUDViewModel.SetErrors(
                                        errorObjects.ToArray()
                                    );

                                }
                                else
                                {
                                    // Parsed the same way as the list case. A null content leaves
                                    // the view model's current content in place, but
                                    // OnObjectViewModel still fires with null.
                                    var eC = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>((string)contentObject) ?? new CRUDSContentResponse<T>();
                                    if (eC.content != null)
                                    {
                                        CRUDViewModel.SetContent(eC.content);
                                    }
                                    ReportViewModelObject(eC.content, eventArgs);
                                }
                                ReportViewModel(CRUDViewModel, eventArgs);
                                ReportMessage(new ActionMessage { Message = string.Format("EmptyCRUDView reporting CRUDMethod object view model complete.") });

                            }
                        }
                    }
                }
            }
            else
            {
                // Add this to the message event.
                ReportMessage(new ActionMessage { Message = string.Format("EmptyCRUDView reporting object.") });

                if (eventArgs.Exception)
                {
                    List<ErrorObject> errorObjects = null;
                    ErrorObject[] errors = CRUDViewModel.GetErrors();
                    if (errors != null)
                    {
                        errorObjects = new List<ErrorObject>(errors);
                    }
                    else
                    {
                        errorObjects = new List<ErrorObject>();
                    }

                    errorObjects.Add(
                        new ErrorObject { field = "", defaultMessage = eventArgs.ExceptionMessage }
                    );

                    CRUDViewModel.SetErrors(
                        errorObjects.ToArray()
                    );

                }
                else
                {
                    // Outside the HTTP empty client path the object is stored unparsed, whatever
                    // its type.
                    CRUDViewModel.SetObject(contentObject);
                }
                ReportViewModel(CRUDViewModel, eventArgs);
                ReportMessage(new ActionMessage { Message = string.Format("EmptyCRUDView reporting object complete.") });
            }
        }

        #endregion
    }
}
