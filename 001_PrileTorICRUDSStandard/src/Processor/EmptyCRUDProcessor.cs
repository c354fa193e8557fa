/*
 * Sits between a caller and a CRUD controller, keeping a shared view model in step with the
 * controller's requests and replies. Each request method marks the view model as processing, sets
 * a status word, logs an ActionMessage and then returns the wrapped controller's result directly.
 * Results and failures come back through the controller's events, whose handlers clear the
 * processing flag, store content or errors on the view model and then raise OnViewModel. Both
 * constructors subscribe the same five handlers, so the view model is only updated once the
 * controller raises one of those events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PrileTor.ICRUDS.Standard.CRUDS;
using PrileTor.ICRUDS.Standard.Model;
using PrileTor.ICRUDS.Standard.Controller;
using PrileTor.ICRUDS.Standard.Serialization;

namespace PrileTor.ICRUDS.Standard.Processor
{
  // Class EmptyCRUDProcessor
  public class EmptyCRUDProcessor<T> : EmptyCRUDController<T> where T: class
  {
    #region implementation public properties and delegates

    /// <summary>
    /// Subscribers receive the ObserverObject view model typed as object, together with the
    /// MethodEventArgs that came with the controller event.
    /// </summary>
    public delegate void ViewModelDelegate(object viewModel, EventArgs eventArgs);
    public event ViewModelDelegate OnViewModel = null;

    public ControllerType ControllerType { get; set; }

    #endregion

    #region protected methods

    /// <summary>
    /// Raised at the end of every controller event handler, after the view model's processing flag,
    /// status and content or errors have been set, so subscribers see the finished state.
    /// </summary>
    protected void ReportViewModel(ObserverObject<T> viewModel, EventArgs eventArgs)
    {
      if (this.OnViewModel != null)
      {
        this.OnViewModel(viewModel, eventArgs);
      }
    }

    #endregion

    public EmptyCRUDController<T> EmptyCRUDController
    {
      get { return m_EmptyCRUDController; }
    }

    public ObserverObject<T> CRUDViewModel
    {
      get { return m_CRUDViewModel; }
    }

    /// <summary>
    /// The wrapped controller; every request below is forwarded to it and every view-model update
    /// starts from one of its events.
    /// </summary>
    protected EmptyCRUDController<T> m_EmptyCRUDController = null;

    /// <summary>
    /// Shared by the request methods, which set processing to true, and the event handlers, which
    /// set it back to false.
    /// </summary>
    private ObserverObject<T> m_CRUDViewModel = null;

    // Constructors
    public EmptyCRUDProcessor
      (
        EmptyCRUDController<T> crudController, 
        ControllerType controllerType, 
        ObserverObject<T> crudViewModel
      )
    {
      // Takes an already built controller; the subscriptions below are what route its replies back
      // into the view model.
      m_EmptyCRUDController = crudController;
      m_CRUDViewModel = crudViewModel;
      this.ControllerType = controllerType;

      m_EmptyCRUDController.OnMessage 
        += new ObjectParamDelegate(M_EmptyCRUDController_OnMessage);
      m_EmptyCRUDController.OnExceptionObject 
        += new EmptyCRUDController<T>.ObjectDelegate(M_EmptyCRUDController_OnExceptionObject);
      m_EmptyCRUDController.OnError 
        += new EmptyCRUDController<T>.ObjectDelegate(M_EmptyCRUDController_OnError);
      m_EmptyCRUDController.OnContentObject 
        += new EmptyCRUDController<T>.ContentObjectDelegate(M_EmptyCRUDController_OnContentObject);
      m_EmptyCRUDController.OnContentObjectList 
        += new EmptyCRUDController<T>.ContentObjectListDelegate(M_EmptyCRUDController_OnContentObjectList);
    }

    public EmptyCRUDProcessor
      (
        string protocol,
        string ipAddress,
        string port,
        string serviceUri,
        string serviceTitle,
        bool secured,

        ControllerType controllerType,
        ObserverObject<T> crudViewModel

      )
    {
      // Picks the concrete controller from controllerType; the HTTP client controller gets no
      // protocol argument, and both service controllers are passed true as their last argument.
      if (controllerType == ControllerType.HttpEmptyClientController)
      {
        m_EmptyCRUDController = 
          new HttpEmptyClientController<T>(ipAddress, port, serviceUri, serviceTitle, secured);
      }
      else if (controllerType == ControllerType.EmptyServiceController)
      {
        m_EmptyCRUDController = 
          new EmptyServiceController<T>(protocol, ipAddress, port, serviceUri, serviceTitle, secured, true);
      }
      else if (controllerType == ControllerType.WCFEmptyServiceController)
      {
        m_EmptyCRUDController =
          new WCFEmptyServiceController<T>(protocol, ipAddress, port, serviceUri, serviceTitle, secured, true);
      }
      m_CRUDViewModel = crudViewModel;
      this.ControllerType = controllerType;

      // Same five subscriptions as the first constructor, attached to the controller just built.
      m_EmptyCRUDController.OnMessage
        += new ObjectParamDelegate(M_EmptyCRUDController_OnMessage);
      m_EmptyCRUDController.OnExceptionObject
        += new EmptyCRUDController<T>.ObjectDelegate(M_EmptyCRUDController_OnExceptionObject);
      m_EmptyCRUDController.OnError
        += new EmptyCRUDController<T>.ObjectDelegate(M_EmptyCRUDController_OnError);
      m_EmptyCRUDController.OnContentObject
        += new EmptyCRUDController<T>.ContentObjectDelegate(M_EmptyCRUDController_OnContentObject);
      m_EmptyCRUDController.OnContentObjectList
        += new EmptyCRUDController<T>.ContentObjectListDelegate(M_EmptyCRUDController_OnContentObjectList);
    }

    /// <summary>
    /// Processing is set to true here but only cleared by an event handler, so the view model stays
    /// in the processing state until the controller raises one of the subscribed events.
    /// </summary>
    public override T Create()
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("creating");
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor creating content object." });

      return m_EmptyCRUDController.Create();
    }

    public override T Read()
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("reading");
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reading content object." });

      return m_EmptyCRUDController.Read();
    }

    public override T Update()
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("updating");
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor updating content object." });

      return m_EmptyCRUDController.Update();
    }

    public override T Delete()
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("deleting");
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor deleting content object." });

      return m_EmptyCRUDController.Delete();
    }

    public override List<T> List()
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("listing");
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor listing content objects." });

      return m_EmptyCRUDController.List();
    }

    /// <summary>
    /// The target name is part of the logged message, e.g. target "Ping" logs "EmptyCRUDProcessor
    /// invoking Ping method.".
    /// </summary>
    public override object EmptyMethod(string target)
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("processing");
      ReportMessage(new ActionMessage() { Message = string.Format("EmptyCRUDProcessor invoking {0} method.", target) });

      return m_EmptyCRUDController.EmptyMethod(target);
    }

    public T MethodContent(string target)
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("processing");
      ReportMessage(new ActionMessage() { Message = string.Format("EmptyCRUDProcessor invoking {0} method.", target) });

      // Reaches MethodContent by viewing the wrapped controller as WCFEmptyCRUDController<T>; the
      // reply comes back through OnContentObject like the other calls.
      return (m_EmptyCRUDController as WCFEmptyCRUDController<T>).MethodContent(target);
    }

    public List<T> MethodContentList(string target)
    {
      m_CRUDViewModel.SetProcessing(true);
      m_CRUDViewModel.SetStatus("processing");
      ReportMessage(new ActionMessage() { Message = string.Format("EmptyCRUDProcessor invoking {0} method.", target) });

      // Same pattern as MethodContent, with the list reply arriving through OnContentObjectList.
      return (m_EmptyCRUDController as WCFEmptyCRUDController<T>).MethodContentList(target);
    }

    // Event Handler

    private void M_EmptyCRUDController_OnMessage(object parameter)
    {
      // The event hands over a plain object, which is cast to ActionMessage before it is logged
      // again through this processor.
      ReportMessage((ActionMessage)parameter);
    }

    private void M_EmptyCRUDController_OnContentObject
      (
        T contentObject, MethodEventArgs eventArgs
      )
    {
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting content object." });

      m_CRUDViewModel.SetProcessing(false);
      m_CRUDViewModel.SetStatus("content");
      // On failure the existing errors are copied and one ErrorObject with an empty field and the
      // exception message is appended, so errors build up across calls: two stored errors become
      // three. The content is left as it was.
      if (eventArgs.Exception)
      {
        List<ErrorObject> errors = null;
        var errs = m_CRUDViewModel.GetErrors();
        if (errs != null)
        {
          errors = new List<ErrorObject>(errs);
        }
        else
        {
          errors = new List<ErrorObject>();
        }
        errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
        m_CRUDViewModel.SetErrors(errors.ToArray());
      }
      else
      {
        // Only a successful reply replaces the content; the status is "content" in both branches.
        m_CRUDViewModel.SetContent(contentObject);
      }
      this.ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting content object complete." });
    }

    private void M_EmptyCRUDController_OnContentObjectList
      (
        List <T> contentObjects, MethodEventArgs eventArgs
      )
    {
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting content objects list." });

      m_CRUDViewModel.SetProcessing(false);
      m_CRUDViewModel.SetStatus("list");
      // Same error handling as the single-object handler: earlier errors are kept and the new
      // message is appended.
      if (eventArgs.Exception)
      {
        List<ErrorObject> errors = null;
        var errs = m_CRUDViewModel.GetErrors();
        if (errs != null)
        {
          errors = new List<ErrorObject>(errs);
        }
        else
        {
          errors = new List<ErrorObject>();
        }
        errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
        m_CRUDViewModel.SetErrors(errors.ToArray());
      }
      else
      {
        // A null list becomes an empty ObservableCollection, so this handler never stores a null
        // list; otherwise the items are copied into a new collection.
        m_CRUDViewModel.SetContentsList(contentObjects == null ? new ObservableCollection<T>() : new ObservableCollection<T>(contentObjects));
      }
      this.ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting content objects list complete." });
    }

    private void M_EmptyCRUDController_OnExceptionObject
      (
        object contentObject, MethodEventArgs eventArgs
      )
    {
      // The controller's object argument is cast to string for the log text.
      ReportMessage(new ActionMessage() { Message = string.Format("EmptyCRUDProcessor reporting exception {0}", (string)contentObject) });

      m_CRUDViewModel.SetProcessing(false);
      m_CRUDViewModel.SetStatus("exception");
      // The exception message is stored whatever the Exception flag says; the errors list only
      // grows when the flag is true.
      m_CRUDViewModel.SetException(eventArgs.ExceptionMessage);
      if (eventArgs.Exception)
      {
        List<ErrorObject> errors = null;
        var errs = m_CRUDViewModel.GetErrors();
        if (errs != null)
        {
          errors = new List<ErrorObject>(errs);
        }
        else
        {
          errors = new List<ErrorObject>();
        }
        errors.Add(new ErrorObject() { field = "", defaultMessage = eventArgs.ExceptionMessage });
        m_CRUDViewModel.SetErrors(errors.ToArray());
      }
      this.ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage() { Message = string.Format("EmptyCRUDProcessor reporting exception complete.", (string)contentObject) });
    }

    private void M_EmptyCRUDController_OnError
      (
        object contentObject, MethodEventArgs eventArgs
      )
    {
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting errors." });

      m_CRUDViewModel.SetProcessing(false);
      m_CRUDViewModel.SetStatus("error");
      // The controller's ErrorObject array replaces the stored errors outright, unlike the other
      // handlers, which append to them.
      m_CRUDViewModel.SetErrors((ErrorObject[])contentObject);
      this.ReportViewModel(m_CRUDViewModel, eventArgs);
      ReportMessage(new ActionMessage() { Message = "EmptyCRUDProcessor reporting errors complete." });
    }
  }
}
