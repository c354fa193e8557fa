using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PrileTor.ICRUDS.CRUDS;
using PrileTor.ICRUDS.Views;

namespace PrileTor.ICRUDS.Model
{
    /// <summary>
    /// View model for one entity type T that a data-entry screen binds to. It holds the current
    /// record, the loaded list, the search input, busy flags, status texts and server errors. It
    /// routes the five bindable commands to the CRUDView given through SetCRUDView.
    /// </summary>
    public class ObserverObject<T> : System.ComponentModel.INotifyPropertyChanged, IViewModel<T> where T : class
    {
        /// <summary>
        /// Null until SetCRUDView is called. Every command action dereferences it, so a command run
        /// before then throws NullReferenceException.
        /// </summary>
        private CRUDView<T> m_CRUDView = null;
        /// <summary>
        /// Observing view input properties
        /// </summary>
        private ViewInput m_ViewInput = new ViewInput() { keyword = ""};
        /// <summary>
        /// Observing object
        /// </summary>
        private object m_Object = null;
        /// <summary>
        /// Observing content
        /// </summary>
        private T m_Content;
        /// <summary>
        /// Observing contents list
        /// </summary>
        private ObservableCollection<T> m_ContentsList = null;
        /// <summary>
        /// Observing errors
        /// </summary>
        private ErrorObject[] m_Errors = null;

        /// <summary>
        /// Observing processing
        /// </summary>
        private bool m_Processing = false;
        /// <summary>
        /// Observing view processing
        /// </summary>
        private bool m_ViewProcessing = false;
        /// <summary>
        /// Observing list processing
        /// </summary>
        private bool m_ListProcessing = false;

        /// <summary>
        /// Observing exception
        /// </summary>
        private string m_Exception = string.Empty;
        /// <summary>
        /// Observing status
        /// </summary>
        private string m_Status = string.Empty;
        /// <summary>
        /// Observing view status
        /// </summary>
        private string m_ViewStatus = string.Empty;
        /// <summary>
        /// Observing list status
        /// </summary>
        private string m_ListStatus = string.Empty;
        /// <summary>
        /// Constructor for ObserverObject
        /// </summary>
        public ObserverObject()
        {
            CreateCommand = new ActionCommand(CreateCommandAction);
            ReadCommand = new ActionCommand(ReadCommandAction);
            UpdateCommand = new ActionCommand(UpdateCommandAction);
            DeleteCommand = new ActionCommand(DeleteCommandAction);
            ListCommand = new ActionCommand(ListCommandAction);
        }
        /// <summary>
        /// Event for property changing
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Method for invoking ObservableObject property change event
        /// </summary>
        /// <param name="property">Current property</param>
        public void OnPropertyChanging(string property)
        {
            // Raised before the backing field is assigned, so handlers still read the old value.
            // Every setter here raises both events even when the new value equals the old one.
            if (PropertyChanging != null)
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(property));
        }
        /// <summary>
        /// Event for property changed
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Method for invoking ObservableObject property change event
        /// </summary>
        /// <param name="property">Current property</param>
        public void OnPropertyChanged(string property)
        {
            // Raised after assignment, so handlers read the new value. The null check skips
            // raising when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        /// <summary>
        /// Method for setting CRUD view
        /// </summary>
        /// <param name="crudView"></param>
        public void SetCRUDView(CRUDView<T> crudView)
        {
            // Replaces any earlier view. Commands use whichever view is set at the moment they
            // run.
            m_CRUDView = crudView;
        }
        /// <summary>
        /// Method for getting CRUD view
        /// </summary>
        public CRUDView<T> GetCRUDView()
        {
            return m_CRUDView;
        }
        /// <summary>
        /// Get brokered model
        /// </summary>
        public object GetModel() { return this; }
        /// <summary>
        /// Input properties
        /// </summary>
        public ViewInput ViewInput
        {
            get { return m_ViewInput; }
            set
            {
                // Replacing the whole input object is announced here. Edits to its individual
                // fields are announced by the ViewInput's own PropertyChanged instead.
                OnPropertyChanging("ViewInput");
                m_ViewInput = value;
                OnPropertyChanged("ViewInput");
            }
        }

        /// <summary>
        /// Object observable property
        /// </summary>
        public object ObjectModel
        {
            get { return m_Object; }
            set
            {
                OnPropertyChanging("ObjectModel");
                m_Object = value;
                OnPropertyChanged("ObjectModel");
            }
        }
        /// <summary>
        /// Content observable property
        /// </summary>
        public T ContentModel
        {
            // Holds the single record that the create, update and delete commands send.
            get { return m_Content; }
            set
            {
                OnPropertyChanging("ContentModel");
                m_Content = value;
                OnPropertyChanged("ContentModel");
            }
        }
        /// <summary>
        /// Contents list observable property
        /// </summary>
        public ObservableCollection<T> ContentsListModel
        {
            // Null until SetContentsList or a list response sets it.
            get { return m_ContentsList; }
            set
            {
                OnPropertyChanging("ContentsListModel");
                m_ContentsList = value;
                OnPropertyChanged("ContentsListModel");
            }
        }
        /// <summary>
        /// Error observable property
        /// </summary>
        public ErrorObject[] Errors
        {
            get { return m_Errors; }
            set
            {
                OnPropertyChanging("Errors");
                m_Errors = value;
                OnPropertyChanged("Errors");
            }
        }
        /// <summary>
        /// Method for setting object model
        /// </summary>
        /// <param name="objectModel">Observable object model</param>
        public void SetObject(object objectModel)
        {
            ObjectModel = objectModel;
        }
        /// <summary>
        /// Method for getting object model
        /// </summary>
        /// <returns>Observable object model</returns>
        public object GetObject()
        {
            return m_Object;
        }
        /// <summary>
        /// Method for setting content model
        /// </summary>
        /// <param name="objectModel">Observable content model</param>
        public void SetContent(T objectModel)
        {
            ContentModel = objectModel;
        }
        /// <summary>
        /// Method for getting content model
        /// </summary>
        /// <returns>Observable content model</returns>
        public T GetContent()
        {
            return m_Content;
        }
        /// <summary>
        /// Method for setting contents list model
        /// </summary>
        /// <param name="objectListModel">Observable contents list model</param>
        public void SetContentsList(ObservableCollection<T> objectListModel)
        {
            ContentsListModel = objectListModel;
        }
        /// <summary>
        /// Method for getting objects list model
        /// </summary>
        /// <returns>Observable objects list model</returns>
        public ObservableCollection<T> GetContentsList()
        {
            return m_ContentsList;
        }

        /// <summary>
        /// Processing status observable property
        /// </summary>
        public bool Processing
        {
            // General busy flag. ViewProcessing and ListProcessing are separate flags and are not
            // tied to this one.
            get { return m_Processing; }
            set
            {
                OnPropertyChanging("Processing");
                m_Processing = value;
                OnPropertyChanged("Processing");
                OnPropertyChanged("Normal");
            }
        }

        /// <summary>
        /// View processing status observable property
        /// </summary>
        public bool ViewProcessing
        {
            get { return m_ViewProcessing; }
            set
            {
                OnPropertyChanging("ViewProcessing");
                m_ViewProcessing = value;
                OnPropertyChanged("ViewProcessing");
            }
        }
        /// <summary>
        /// List processing status observable property
        /// </summary>
        public bool ListProcessing
        {
            get { return m_ListProcessing; }
            set
            {
                OnPropertyChanging("ListProcessing");
                m_ListProcessing = value;
                OnPropertyChanged("ListProcessing");
            }
        }
        public bool Normal
        {
            // Read-only inverse of Processing, computed on each read; the Processing setter
            // announces it too.
            get { return !m_Processing; }
        }
        /// <summary>
        /// Method for setting processing status
        /// </summary>
        /// <param name="status">processing status</param>
        public void SetProcessing(bool status)
        {
            Processing = status;
        }
        /// <summary>
        /// Method for getting processing status
        /// </summary>
        public bool GetProcessing()
        {
            return Processing;
        }
        /// <summary>
        /// Method for setting list processing status
        /// </summary>
        /// <param name="status">list processing status</param>
        public void SetListProcessing(bool status)
        {
            ListProcessing = status;
        }
        /// <summary>
        /// Method for getting list processing status
        /// </summary>
        public bool GetListProcessing()
        {
            return ListProcessing;
        }


        /// <summary>
        /// Method for setting view processing status
        /// </summary>
        /// <param name="status">view processing status</param>
        public void SetViewProcessing(bool status)
        {
            ViewProcessing = status;
        }
        /// <summary>
        /// Method for getting view processing status
        /// </summary>
        public bool GetViewProcessing()
        {
            return ViewProcessing;
        }


        /// <summary>
        /// Exception observable property
        /// </summary>
        public string Exception
        {
            get { return m_Exception; }
            set
            {
                OnPropertyChanging("Exception");
                m_Exception = value;
                OnPropertyChanged("Exception");
            }
        }
        /// <summary>
        /// Method for setting exception
        /// </summary>
        /// <param name="exception">Input exception</param>
        public void SetException(string exception)
        {
            Exception = exception;
        }
        /// <summary>
        /// Method for getting exception
        /// </summary>
        /// <returns>Output exception</returns>
        public string GetException()
        {
            return Exception;
        }
        /// <summary>
        /// Status observable property
        /// </summary>
        public string Status
        {
            get { return m_Status; }
            set
            {
                OnPropertyChanging("Status");
                m_Status = value;
                OnPropertyChanged("Status");
            }
        }
        /// <summary>
        /// Method for setting Status
        /// </summary>
        /// <param name="status">Input Status</param>
        public void SetStatus(string status)
        {
            Status = status;
        }
        /// <summary>
        /// Method for getting Status
        /// </summary>
        /// <returns>Output Status</returns>
        public string GetStatus()
        {
            return Status;
        }
        /// <summary>
        /// View status observable property
        /// </summary>
        public string ViewStatus
        {
            get { return m_ViewStatus; }
            set
            {
                OnPropertyChanging("ViewStatus");
                m_ViewStatus = value;
                OnPropertyChanged("ViewStatus");
            }
        }
        /// <summary>
        /// Method for setting View Status
        /// </summary>
        /// <param name="status">Input View Status</param>
        public void SetViewStatus(string status)
        {
            ViewStatus = status;
        }
        /// <summary>
        /// Method for getting View Status
        /// </summary>
        /// <returns>View Output Status</returns>
        public string GetViewStatus()
        {
            return ViewStatus;
        }
        /// <summary>
        /// List status observable property
        /// </summary>
        public string ListStatus
        {
            get { return m_ListStatus; }
            set
            {
                OnPropertyChanging("ListStatus");
                m_ListStatus = value;
                OnPropertyChanged("ListStatus");
            }
        }
        /// <summary>
        /// Method for setting List Status
        /// </summary>
        /// <param name="status">Input List Status</param>
        public void SetListStatus(string status)
        {
            ListStatus = status;
        }
        /// <summary>
        /// Method for getting List Status
        /// </summary>
        /// <returns>List Output Status</returns>
        public string GetListStatus()
        {
            return ListStatus;
        }

        /// <summary>
        /// Method for setting CRUDS object response
        /// </summary>
        /// <param name="objectResponse">SDK object response</param>
        public void SetCRUDSObjectResponse(CRUDSObjectResponse objectResponse)
        {
            // Sets the object and then the errors, each with its own change events. A response
            // with null errors clears any earlier errors.
            ObjectModel = objectResponse.content;
            Errors = objectResponse.errors;
        }
        /// <summary>
        /// Method for getting sdk object response
        /// </summary>
        /// <returns>SDK object response</returns>
        public CRUDSObjectResponse GetCRUDSObjectResponse()
        {
            // Builds a new response from the current fields. The content and errors are the same
            // instances, not copies.
            return new CRUDSObjectResponse() { content = m_Object, errors = m_Errors };
        }
        /// <summary>
        /// Method for setting CRUDS content response
        /// </summary>
        /// <param name="contentResponse">SDK content response</param>
        public void SetCRUDSContentResponse(CRUDSContentResponse<T> contentResponse)
        {
            // Sets the content and then the errors. A response without errors leaves Errors null.
            ContentModel = contentResponse.content;
            Errors = contentResponse.errors;
        }
        /// <summary>
        /// Method for getting sdk content response
        /// </summary>
        /// <returns>SDK content response</returns>
        public CRUDSContentResponse<T> GetCRUDSContentResponse()
        {
            return new CRUDSContentResponse<T>() { content = m_Content, errors = m_Errors };
        }
        /// <summary>
        /// Method for setting CRUDS contents list response
        /// </summary>
        /// <param name="contentResponse">SDK contents list response</param>
        public void SetCRUDSContentListResponse(CRUDSContentListResponse<T> contentResponse)
        {
            // Copies the items into a new ObservableCollection, so later changes to the response
            // list do not reach the view, and the reverse. contents must not be null, because the
            // collection constructor throws ArgumentNullException on null.
            ContentsListModel = new ObservableCollection<T>(contentResponse.contents);
            Errors = contentResponse.errors;
        }
        /// <summary>
        /// Method for getting sdk contents list response
        /// </summary>
        /// <returns>SDK contents list response</returns>
        public CRUDSContentListResponse<T> GetCRUDSContentListResponse()
        {
            // A list must have been set first, because ToList on a null m_ContentsList throws
            // ArgumentNullException. The returned list is a fresh copy of the items.
            return new CRUDSContentListResponse<T>() { contents = m_ContentsList.ToList(), errors = m_Errors };
        }
        /// <summary>
        /// Method for setting Errors
        /// </summary>
        /// <param name="errorObjects">Errors</param>
        public void SetErrors(ErrorObject[] errorObjects)
        {
            Errors = errorObjects;
        }
        /// <summary>
        /// Method for getting Errors
        /// </summary>
        /// <returns>Errors</returns>
        public ErrorObject[] GetErrors()
        {
            return m_Errors;
        }
        /// <summary>
        /// The create command bindable to UI control in Observable object model
        /// </summary>
        public ICommand CreateCommand { get; set; }
        /// <summary>
        /// The read command bindable to UI control in Observable object model
        /// </summary>
        public ICommand ReadCommand { get; set; }
        /// <summary>
        /// The update command bindable to UI control in Observable object model
        /// </summary>
        public ICommand UpdateCommand { get; set; }
        /// <summary>
        /// The delete command bindable to UI control in Observable object model
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// The list command bindable to UI control in Observable object model
        /// </summary>
        public ICommand ListCommand { get; set; }
        /// <summary>
        /// Create command action
        /// </summary>
        /// <param name="argument"></param>
        protected virtual void CreateCommandAction(object argument)
        {
            // argument must be null or a string; any other type makes this cast throw
            // InvalidCastException. Null or empty runs the standard create. Any other text is
            // taken as a method target and is posted to MethodObject together with the current
            // content.
            if (string.IsNullOrEmpty((string)argument))
            {
                m_CRUDView.Create(ContentModel);
            }
            else
            {
                m_CRUDView.MethodObject(ContentModel, (string)argument);
            }
        }
        /// <summary>
        /// Read command action
        /// </summary>
        /// <param name="argument">Command argument</param>
        protected virtual void ReadCommandAction(object argument)
        {
            // Follows the same argument rule as CreateCommandAction. A non-empty argument posts
            // the key itself, not the content, to the named target.
            if (string.IsNullOrEmpty((string)argument))
            {
                // Reads the key field that the Key property wraps, so the value bound to Key is
                // the one requested.
                m_CRUDView.Read(m_ViewInput.key);
            }
            else
            {
                m_CRUDView.MethodObject(m_ViewInput.key, (string)argument);
            }
        }
        /// <summary>
        /// Update command action
        /// </summary>
        /// <param name="argument">Command argument</param>
        protected virtual void UpdateCommandAction(object argument)
        {
            // Follows the same argument rule: empty means the standard update, and other text
            // names a method target.
            if (string.IsNullOrEmpty((string)argument))
            {
                m_CRUDView.Update(ContentModel);
            }
            else
            {
                m_CRUDView.MethodObject(ContentModel, (string)argument);
            }
        }
        /// <summary>
        /// Delete command action
        /// </summary>
        /// <param name="argument">Command argument</param>
        protected virtual void DeleteCommandAction(object argument)
        {
            // Follows the same argument rule: empty means the standard delete, and other text
            // names a method target.
            if (string.IsNullOrEmpty((string)argument))
            {
                m_CRUDView.Delete(ContentModel);
            }
            else
            {
                m_CRUDView.MethodObject(ContentModel, (string)argument);
            }
        }
        /// <summary>
        /// List command action
        /// </summary>
        /// <param name="argument">Command argument</param>
        protected virtual void ListCommandAction(object argument)
        {
            // Both branches send a fresh SearchInput snapshot from GetSearchInput. Later edits to
            // the form therefore do not change values already handed to the view.
            if (string.IsNullOrEmpty((string)argument))
            {
                m_CRUDView.List(m_ViewInput.GetSearchInput());
            }
            else
            {
                m_CRUDView.MethodObject(m_ViewInput.GetSearchInput(), (string)argument);
            }
        }
        /// <summary>
        /// Get create command
        /// </summary>
        public ICommand GetCreateCommand()
        { return CreateCommand; }
        /// <summary>
        /// Get read command
        /// </summary>
        public ICommand GetReadCommand()
        { return ReadCommand; }
        /// <summary>
        /// Get update command
        /// </summary>
        public ICommand GetUpdateCommand()
        { return UpdateCommand; }
        /// <summary>
        /// Get delete command
        /// </summary>
        public ICommand GetDeleteCommand()
        { return DeleteCommand; }
        /// <summary>
        /// Get list command
        /// </summary>
        public ICommand GetListCommand()
        { return ListCommand; }
    }
}
