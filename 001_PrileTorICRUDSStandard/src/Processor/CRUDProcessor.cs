/*
 * Sits between callers and an inner CRUD controller, supplied or built as an HTTP or TCP
 * controller from connection settings, and keeps an observer view model in step with it. Each call
 * marks the view model busy with a status word and is passed straight to the inner controller. The
 * view model changes only in handlers for the inner controller's events: replies store the object
 * or list with status "Ok", failures set "Error" and a message, and each then raises OnViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrileTor.ICRUDS.Standard.Controller;
using PrileTor.ICRUDS.Standard.Model;

namespace PrileTor.ICRUDS.Standard.Processor
{
  public class CRUDProcessor<T> : CRUDController<T> where T : class
  {
    /// <summary>
    /// Only recorded; the inner controller is chosen once in the constructor, so changing this
    /// later does not swap it.
    /// </summary>
    public ControllerType ControllerType { get; set; }
    public delegate void ViewModelDelegate(object viewModel, EventArgs eventArgs);
    /// <summary>
    /// Raised after a single object, a list or a failure has been stored in the view model; Method
    /// and MethodObject results go to OnObject.
    /// </summary>
    public event ViewModelDelegate? OnViewModel = null;
    private void ReportViewModel(ObserverObject<T>? viewModel, EventArgs eventArgs)
    {
      if (OnViewModel != null)
      {
        OnViewModel(viewModel, eventArgs);
      }
    }
    /// <summary>
    /// Inner controller that every call is delegated to and whose events drive the view model;
    /// protected so subclasses can reach it.
    /// </summary>
    protected CRUDController<T>? m_CRUDController = null;
    public CRUDController<T>? CRUDController => m_CRUDController;
    /// <summary>
    /// Shared by every CRUD method and handler, which all dereference it without a null check.
    /// </summary>
    private ObserverObject<T>? m_CRUDViewModel = null;
    public ObserverObject<T>? CRUDViewModel => m_CRUDViewModel;
    public CRUDProcessor(CRUDController<T>? crudController, ControllerType controllerType, ObserverObject<T>? crudViewModel) 
      : base()
    {
      m_CRUDController = crudController;
      m_CRUDViewModel = crudViewModel;
      ControllerType = controllerType;
      // These subscriptions route the inner controller's replies and failures into the handlers
      // below, which are what reset the busy flag.
      m_CRUDController!.OnMessage += M_CRUDController_OnMessage;
      m_CRUDController.OnExceptionObject += M_CRUDController_OnExceptionObject;
      m_CRUDController.OnContentObject += M_CRUDController_OnContentObject;
      m_CRUDController.OnContentObjectList += M_CRUDController_OnContentObjectList;
      m_CRUDController.OnObject += M_CRUDController_OnObject;
      m_CRUDController.OnError += M_CRUDController_OnError;
    }
    public CRUDProcessor(string ipAddress, string port, string serviceName, string serviceTitle, 
      bool secured, ControllerType controllerType, ObserverObject<T>? crudViewModel)
      : base()
    {
      // Any other controllerType leaves m_CRUDController null, so the first subscription below
      // throws NullReferenceException.
      if(controllerType == ControllerType.HTTPController)
      {
        m_CRUDController = new HTTPController<T>(ipAddress, port, serviceName, serviceTitle, secured);
      }
      else if (controllerType == ControllerType.TCPController)
      {
        m_CRUDController = new TCPController<T>(ipAddress, port, serviceName, serviceTitle, secured);
      }
      m_CRUDViewModel = crudViewModel;
      ControllerType = controllerType;
      m_CRUDController!.OnMessage += M_CRUDController_OnMessage;
      m_CRUDController.OnExceptionObject += M_CRUDController_OnExceptionObject;
      m_CRUDController.OnContentObject += M_CRUDController_OnContentObject;
      m_CRUDController.OnContentObjectList += M_CRUDController_OnContentObjectList;
      m_CRUDController.OnObject += M_CRUDController_OnObject;
      m_CRUDController.OnError += M_CRUDController_OnError;
    }
    
    #region[CRUD]
    /// <summary>
    /// Marks the view model busy before delegating; it is reset to not busy by the handler of the
    /// reply or of the failure, so a call that raises none of them leaves it busy.
    /// </summary>
    public override T? Create(T contentObject)
    {
      // A null view model throws here, before the inner controller is called.
      m_CRUDViewModel!.SetProcessingStatus(true);
      // Status word shown while the call is in flight; the reply handlers replace it with "Ok" or
      // "Error".
      m_CRUDViewModel.SetStatus("creating");
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor creating content object."
      });
      // The inner controller's result is returned as is; the view model is updated separately when
      // its reply event arrives.
      return m_CRUDController!.Create(contentObject);
    }
    public override T? Read(object id)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      m_CRUDViewModel.SetStatus("reading");
      ReportMessage(new ActionMessage
      {
        Message = string.Format("CRUDProcessor reading content ({0}) object.", id.ToString())
      });
      return m_CRUDController!.Read(id);
    }
    public override T? Update(T contentObject)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      m_CRUDViewModel.SetStatus("updating");
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor updating content object."
      });
      return m_CRUDController!.Update(contentObject);
    }
    public override T? Delete(T contentObject)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      m_CRUDViewModel.SetStatus("deleting");
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor deleting content object."
      });
      return m_CRUDController!.Delete(contentObject);
    }
    public override List<T>? List(SearchInput searchInput)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      m_CRUDViewModel.SetStatus("listing");
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor listing content objects."
      });
      return m_CRUDController!.List(searchInput);
    }
    public override object Method(string target)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      // Both method calls share the status "processing"; their results come back through OnObject,
      // not OnViewModel.
      m_CRUDViewModel.SetStatus("processing");
      ReportMessage(new ActionMessage
      {
        Message = string.Format("CRUDProcessor invoking {0} method.", target)
      });
      return m_CRUDController!.Method(target);
    }
    public override object MethodObject(object contentObject, string target)
    {
      m_CRUDViewModel!.SetProcessingStatus(true);
      m_CRUDViewModel.SetStatus("processing");
      ReportMessage(new ActionMessage
      {
        Message = string.Format("CRUDProcessor invoking {0} method.", target)
      });
      return m_CRUDController!.MethodObject(contentObject, target);
    }
    #endregion
    #region[EventReporting]
    private void M_CRUDController_OnMessage(object parameter)
    {
      // Re-raises the inner controller's messages on this processor, so one subscriber sees both
      // layers; a payload that is not an ActionMessage makes the cast throw.
      ReportMessage((ActionMessage)parameter);
    }
    private void M_CRUDController_OnContentObject(T contentObject, MethodEventArgs eventArgs)
    {
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor found content object."
      });
      // Cleared before the failure check so the busy flag drops whether the reply succeeded or
      // failed.
      m_CRUDViewModel!.SetProcessingStatus(false);
      // A failed reply goes to the exception handler and returns here, so "Ok" never overwrites
      // its "Error" status.
      if (ReportedFailure(eventArgs))
      {
        return;
      }
      m_CRUDViewModel.SetStatus("Ok");
      m_CRUDViewModel!.SetObject(contentObject);
      ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor reported view model."
      });
    }
    /// <summary>
    /// Results of Method and MethodObject, passed on as they came.
    /// </summary>
    private void M_CRUDController_OnObject(object contentObject, MethodEventArgs eventArgs)
    {
      m_CRUDViewModel!.SetProcessingStatus(false);
      if (ReportedFailure(eventArgs))
      {
        return;
      }
      m_CRUDViewModel.SetStatus("Ok");
      // Re-raises the raw result unchanged; the view model's object and list are left as they
      // were.
      ReportObject(contentObject, eventArgs);
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor reported content object."
      });
    }
    /// <summary>
    /// Shows a failed call's message in the view model.
    /// </summary>
    private bool ReportedFailure(MethodEventArgs eventArgs)
    {
      if (eventArgs.Exception)
      {
        // Content is null, so the shown text is the ExceptionMessage alone, or empty when that is
        // null.
        M_CRUDController_OnExceptionObject(null, eventArgs);
      }
      return eventArgs.Exception;
    }
    /// <summary>
    /// Validation errors of the reply: their messages become the view model's exception text.
    /// </summary>
    private void M_CRUDController_OnError(object contentObject, MethodEventArgs eventArgs)
    {
      // Example: errors with field name and message must not be blank, and field age and message
      // must be positive, give "name: must not be blank; age: must be positive". A non-null
      // eventArgs.ExceptionMessage takes precedence over this text.
      M_CRUDController_OnExceptionObject(string.Join("; ", ((CRUDS.ErrorObject[])contentObject).Select(error => error.field + ": " + error.defaultMessage)), eventArgs);
    }
    private void M_CRUDController_OnContentObjectList(List<T> contentObjectList, MethodEventArgs eventArgs)
    {
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor found content objects list."
      });
      m_CRUDViewModel!.SetProcessingStatus(false);
      if (ReportedFailure(eventArgs))
      {
        return;
      }
      m_CRUDViewModel.SetStatus("Ok");
      // The list is copied into a new ObservableCollection, so later changes to the incoming list
      // do not reach the view model; a null list throws ArgumentNullException.
      m_CRUDViewModel!.SetObjectsList(new ObservableCollection<T>(contentObjectList));
      ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage
      {
        Message = "CRUDProcessor reported list view model."
      });
    }
    /// <summary>
    /// Shows the failure's message, or else the reported object as text, in the view model.
    /// </summary>
    private void M_CRUDController_OnExceptionObject(object? contentObject, MethodEventArgs eventArgs)
    {
      // With ExceptionMessage null and content "timeout", the text is "timeout"; with both null it
      // is empty.
      string exception = eventArgs.ExceptionMessage ?? contentObject?.ToString() ?? string.Empty;
      ReportMessage(new ActionMessage
      {
        Message = string.Format("CRUDProcessor (Exception) {0}", exception)
      });
      // Clears the busy flag, marks the status "Error" and stores the text before notifying, so
      // OnViewModel subscribers see the failure state.
      m_CRUDViewModel!.SetProcessingStatus(false);
      m_CRUDViewModel.SetStatus("Error");
      m_CRUDViewModel.SetException(exception);
      ReportViewModel(m_CRUDViewModel, eventArgs);
    }
    #endregion
  }
}
