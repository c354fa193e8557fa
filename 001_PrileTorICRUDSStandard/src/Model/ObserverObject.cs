/*
 * View-model holder that keeps one object of type T, an observable list of T, a processing flag, a
 * status text and an exception text, and announces each change through PropertyChanging and
 * PropertyChanged. Each setter raises PropertyChanging before it stores the value and
 * PropertyChanged after it. Listeners can therefore see the old value and then the new one. Most
 * Set and Get methods go through these properties, so calling SetObject or SetStatus notifies
 * listeners the same way as assigning the property.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace PrileTor.ICRUDS.Standard.Model
{
    public class ObserverObject<T> : INotifyPropertyChanged, IViewModel<T> where T : class
    {
        /// <summary>
        /// Raised before a setter stores a value; it is a plain public event, because the class
        /// does not declare INotifyPropertyChanging.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        public void OnPropertyChanging(string property)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Fields start empty: a null object, a null list rather than an empty collection, not
        /// processing, and empty status and exception strings.
        /// </summary>
        private T m_ObjectModel = default(T);
        private ObservableCollection<T> m_ObjectsListModel = null;
        private bool m_Processing = false;
        private string m_Exception = string.Empty;
        private string m_Status = string.Empty;

        #region Object and list
        public T ObjectModel
        {
            get
            {
                return m_ObjectModel;
            }
            set
            {
                // Assigning the same reference again still raises both events, because the setter
                // makes no equality check.
                OnPropertyChanging("ObjectModel");
                m_ObjectModel = value;
                OnPropertyChanged("ObjectModel");
            }
        }

        /// <summary>
        /// Only replacing the whole collection raises these events here; additions and removals
        /// inside it are reported through ObservableCollection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<T> ObjectListModel
        {
            get
            {
                return m_ObjectsListModel;
            }
            set
            {
                OnPropertyChanging("ObjectListModel");
                m_ObjectsListModel = value;
                OnPropertyChanged("ObjectListModel");
            }
        }

        /// <summary>
        /// Returns this holder itself, not ObjectModel, so the caller reaches all of the observable
        /// state.
        /// </summary>
        public object GetModel()
        {
            return this;
        }
        #endregion

        #region Single Object

        public void SetObject(T objectModel)
        {
            ObjectModel = objectModel;
        }

        public T GetObject()
        {
            return m_ObjectModel;
        }

        #endregion

        #region Object list
        public void SetObjectsList(ObservableCollection<T> objectListModel)
        {
            ObjectListModel = objectListModel;
        }

        public ObservableCollection<T> GetObjectsList()
        {
            return m_ObjectsListModel;
        }
        #endregion

        #region Observer
        /// <summary>
        /// The setter also announces NotProcessing, because that property is computed from the same
        /// field and has no setter of its own. Without these calls, bindings to NotProcessing would
        /// keep showing the old value.
        /// </summary>
        public bool Processing
        {
            get
            {
                return m_Processing;
            }
            set
            {
                OnPropertyChanging("Processing");
                OnPropertyChanging("NotProcessing");
                m_Processing = value;
                OnPropertyChanged("Processing");
                OnPropertyChanged("NotProcessing");
            }
        }

        /// <summary>
        /// Always the negation of the field, so Processing true gives NotProcessing false.
        /// </summary>
        public bool NotProcessing
        {
            get
            {
                return !m_Processing;
            }
        }

        public void SetProcessingStatus(bool status)
        {
            Processing = status;
        }

        public bool GetProcessingStatus()
        {
            return Processing;
        }

        public string Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                OnPropertyChanging("Status");
                m_Status = value;
                OnPropertyChanged("Status");
            }
        }

        public void SetStatus(string status)
        {
            Status = status;
        }

        public string GetStatus()
        {
            return Status;
        }

        /// <summary>
        /// Holds text, not an Exception object, and starts as an empty string.
        /// </summary>
        public string Exception
        {
            get
            {
                return m_Exception;
            }
            set
            {
                OnPropertyChanging("Exception");
                m_Exception = value;
                OnPropertyChanged("Exception");
            }
        }

        public void SetException(string exception)
        {
            Exception = exception;
        }

        public string GetException()
        {
            return Exception;
        }
        #endregion
    }
}
