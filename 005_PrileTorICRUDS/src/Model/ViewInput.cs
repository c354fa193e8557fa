using System;
using PrileTor.ICRUDS.CRUDS;

namespace PrileTor.ICRUDS.Model
{
    /// <summary>
    /// View input model
    /// </summary>
    public class ViewInput : SearchInput, System.ComponentModel.INotifyPropertyChanged
    {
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
            // Raised before the inherited field is written, so handlers see the old value. It is
            // raised even when the value does not change.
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
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Constructor for view input
        /// </summary>
        public ViewInput() { }
        /// <summary>
        /// Source input observable property
        /// </summary>
        public string Source
        {
            // Each property wraps a lowercase field inherited from SearchInput. Writing those
            // fields directly changes the value without any change event.
            get { return source; }
            set
            {
                OnPropertyChanging("Source");
                source = value;
                OnPropertyChanged("Source");
            }
        }
        /// <summary>
        /// Key input observable property
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                OnPropertyChanging("Key");
                key = value;
                OnPropertyChanged("Key");
            }
        }
        /// <summary>
        /// Keyword input observable property
        /// </summary>
        public string Keyword
        {
            get { return keyword; }
            set
            {
                OnPropertyChanging("Keyword");
                keyword = value;
                OnPropertyChanged("Keyword");
            }
        }
        /// <summary>
        /// Ascend sorting input observable property
        /// </summary>
        public bool? Ascend
        {
            // Ascend and Descend are separate nullable flags, and nothing here stops both being
            // true or both being null.
            get { return ascend; }
            set
            {
                OnPropertyChanging("Ascend");
                ascend = value;
                OnPropertyChanged("Ascend");
            }
        }
        /// <summary>
        /// Descend sorting input observable property
        /// </summary>
        public bool? Descend
        {
            get { return descend; }
            set
            {
                OnPropertyChanging("Descend");
                descend = value;
                OnPropertyChanged("Descend");
            }
        }
        /// <summary>
        /// Start time observable property
        /// </summary>
        public DateTime? StartTime
        {
            // StartTime and EndTime are not checked against each other. An end before the start is
            // passed on unchanged.
            get { return starttime; }
            set
            {
                OnPropertyChanging("StartTime");
                starttime = value;
                OnPropertyChanged("StartTime");
            }
        }
        /// <summary>
        /// End time observable property
        /// </summary>
        public DateTime? EndTime
        {
            get { return endtime; }
            set
            {
                OnPropertyChanging("EndTime");
                endtime = value;
                OnPropertyChanged("EndTime");
            }
        }
        /// <summary>
        /// Total input observable property
        /// </summary>
        public int? Total
        {
            get { return total; }
            set
            {
                OnPropertyChanging("Total");
                total = value;
                OnPropertyChanged("Total");
            }
        }
        /// <summary>
        /// Size input observable property
        /// </summary>
        public int? Size
        {
            get { return size; }
            set
            {
                OnPropertyChanging("Size");
                size = value;
                OnPropertyChanged("Size");
            }
        }
        /// <summary>
        /// Page input observable property
        /// </summary>
        public int? Page
        {
            get { return page; }
            set
            {
                OnPropertyChanging("Page");
                page = value;
                OnPropertyChanged("Page");
            }
        }
        /// <summary>
        /// Enabled input observable property
        /// </summary>
        public bool? Enabled
        {
            get { return enabled; }
            set
            {
                OnPropertyChanging("Enabled");
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        /// <summary>
        /// Returns a new plain SearchInput holding the current values, so the request no longer
        /// follows later edits and carries none of this class's events. Values are copied field by
        /// field: for example, Page = 2 and Size = 20 stay 2 and 20 in the copy even if the form
        /// changes them afterwards.
        /// </summary>
        public SearchInput GetSearchInput() 
        { return new SearchInput() { source = Source, key = Key, keyword = Keyword, ascend = Ascend, 
            descend = Descend, starttime = StartTime, endtime = EndTime, total = Total, size = Size, page = Page, enabled = Enabled,
            keys = keys, keywords = keywords, options = options, checks = checks, ascends = ascends, descends = descends }; }
    }
}
