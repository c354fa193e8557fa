/*
 * Holds the filter, sort, time-range and paging values of a request as bindable properties, and
 * turns them into SearchInput or WebInput objects. Each setter raises PropertyChanging, stores the
 * value, then raises PropertyChanged. Handlers of the first event therefore still read the old
 * value, and handlers of the second read the new one. The eleven scalar settings are nullable, and
 * six list properties hold field selections and sort names. GetSearchInput and GetWebInput copy
 * the same seventeen values into a new object on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrileTor.ICRUDS.Standard.Model
{
    public class ViewInput : INotifyPropertyChanged
    {
		/// <summary>
		/// No defaults are assigned here, so any scalar never set reaches the request objects as
		/// null.
		/// </summary>
		private String m_source;
		private String m_key;
		private String m_keyword;
		private Boolean? m_ascend;
		private Boolean? m_descend;
		private DateTime? m_starttime;
		private DateTime? m_endtime;
		private Int32? m_total;
		private Int32? m_size;
		private Int32? m_page;
		private Boolean? m_enabled;

        /// <summary>
        /// This is a plain public event: the class lists only INotifyPropertyChanged among its
        /// interfaces, so PropertyChanging is reachable only through the ViewInput type.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Public so other code can raise the event for any name. The name is passed through
        /// unchecked, and with no handler attached nothing happens.
        /// </summary>
        public void OnPropertyChanging(String property) {
            if(PropertyChanging != null)
            {
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(property));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter calls this after storing the new value, so handlers that read the property
        /// see the updated value.
        /// </summary>
        public void OnPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Setters do not compare against the current value, so assigning the same value again
        /// still raises both events. Names are given as string literals, so renaming a property
        /// without its literal makes the events report the old name.
        /// </summary>
        public String Source
        {
            get
            {
                return this.m_source;
            }
            set
            {
                this.OnPropertyChanging("Source");
                this.m_source = value;
                this.OnPropertyChanged("Source");
            }
        }

        public String Key
        {
            get
            {
                return this.m_key;
            }
            set
            {
                this.OnPropertyChanging("Key");
                this.m_key = value;
                this.OnPropertyChanged("Key");
            }
        }

        public String Keyword
        {
            get
            {
                return this.m_keyword;
            }
            set
            {
                this.OnPropertyChanging("Keyword");
                this.m_keyword = value;
                this.OnPropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// Ascend and Descend are stored separately and never reconciled, so both may be true, both
        /// false or both null at the same time.
        /// </summary>
        public Boolean? Ascend
        {
            get
            {
                return this.m_ascend;
            }
            set
            {
                this.OnPropertyChanging("Ascend");
                this.m_ascend = value;
                this.OnPropertyChanged("Ascend");
            }
        }

        public Boolean? Descend
        {
            get
            {
                return this.m_descend;
            }
            set
            {
                this.OnPropertyChanging("Descend");
                this.m_descend = value;
                this.OnPropertyChanged("Descend");
            }
        }

        /// <summary>
        /// StartTime and EndTime are not checked against each other, so an EndTime earlier than
        /// StartTime is kept exactly as given.
        /// </summary>
        public DateTime? StartTime
        {
            get
            {
                return this.m_starttime;
            }
            set
            {
                this.OnPropertyChanging("StartTime");
                this.m_starttime = value;
                this.OnPropertyChanged("StartTime");
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return this.m_endtime;
            }
            set
            {
                this.OnPropertyChanging("EndTime");
                this.m_endtime = value;
                this.OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Total, Size and Page accept any Int32, including zero and negative values; no range
        /// check is made here.
        /// </summary>
        public Int32? Total
        {
            get
            {
                return this.m_total;
            }
            set
            {
                this.OnPropertyChanging("Total");
                this.m_total = value;
                this.OnPropertyChanged("Total");
            }
        }

        public Int32? Size
        {
            get
            {
                return this.m_size;
            }
            set
            {
                this.OnPropertyChanging("Size");
                this.m_size = value;
                this.OnPropertyChanged("Size");
            }
        }

        public Int32? Page
        {
            get
            {
                return this.m_page;
            }
            set
            {
                this.OnPropertyChanging("Page");
                this.m_page = value;
                this.OnPropertyChanged("Page");
            }
        }

        public Boolean? Enabled
        {
            get
            {
                return this.m_enabled;
            }
            set
            {
                this.OnPropertyChanging("Enabled");
                this.m_enabled = value;
                this.OnPropertyChanged("Enabled");
            }
        }

		/// <summary>
		/// These lists start empty rather than null, so callers can add to them at once, though a
		/// setter can still replace one with null.
		/// </summary>
		private List<SearchField> m_keys = new List<SearchField>();
		private List<SearchField> m_keywords = new List<SearchField>();

		private List<SearchField> m_options = new List<SearchField>();
		private List<SearchField> m_checks = new List<SearchField>();
		private List<String> m_ascends = new List<String>();
		private List<String> m_descends = new List<String>();

        /// <summary>
        /// Adding or removing items through the getter changes the list in place and raises no
        /// event; only assigning a whole new list notifies listeners.
        /// </summary>
        public List<SearchField> Keys
        {
            get
            {
                return this.m_keys;
            }
            set
            {
                this.OnPropertyChanging("Keys");
                this.m_keys = value;
                this.OnPropertyChanged("Keys");
            }
        }

        public List<SearchField> Keywords
        {
            get
            {
                return this.m_keywords;
            }
            set
            {
                this.OnPropertyChanging("Keywords");
                this.m_keywords = value;
                this.OnPropertyChanged("Keywords");
            }
        }

        public List<SearchField> Options
        {
            get
            {
                return this.m_options;
            }
            set
            {
                this.OnPropertyChanging("Options");
                this.m_options = value;
                this.OnPropertyChanged("Options");
            }
        }

        public List<SearchField> Checks
        {
            get
            {
                return this.m_checks;
            }
            set
            {
                this.OnPropertyChanging("Checks");
                this.m_checks = value;
                this.OnPropertyChanged("Checks");
            }
        }

        public List<String> Ascends
        {
            get
            {
                return this.m_ascends;
            }
            set
            {
                this.OnPropertyChanging("Ascends");
                this.m_ascends = value;
                this.OnPropertyChanged("Ascends");
            }
        }

        public List<String> Descends
        {
            get
            {
                return this.m_descends;
            }
            set
            {
                this.OnPropertyChanging("Descends");
                this.m_descends = value;
                this.OnPropertyChanged("Descends");
            }
        }

        /// <summary>
        /// Scalar values are copied, but the six lists are handed over by reference. Adding to a
        /// list in the returned SearchInput therefore also changes this ViewInput's list, and the
        /// reverse.
        /// </summary>
        public SearchInput GetSearchInput()
		{
			return new SearchInput() 
			{
				source = this.Source,
				key = this.Key,
				keyword = this.Keyword,
				ascend = this.Ascend,
				descend = this.Descend,
				starttime = this.StartTime,
				endtime = this.EndTime,
				total = this.Total,
				size = this.Size,
				page = this.Page,
				enabled = this.Enabled,
				options = this.Options,
				ascends = this.Ascends,
				checks = this.Checks,
				descends = this.Descends,
				keys = this.Keys,
				keywords = this.Keywords
			};
		}

		/// <summary>
		/// Mirrors GetSearchInput field for field, with the same shared list references. A property
		/// added to ViewInput must be mapped in both methods, or one request type will lack it. For
		/// example, Page = 2 and Size = 20 appear as page 2 and size 20 in both results.
		/// </summary>
		public WebInput GetWebInput()
		{
			return new WebInput() 
			{
				source = this.Source,
				key = this.Key,
				keyword = this.Keyword,
				ascend = this.Ascend,
				descend = this.Descend,
				starttime = this.StartTime,
				endtime = this.EndTime,
				total = this.Total,
				size = this.Size,
				page = this.Page,
				enabled = this.Enabled,
				options = this.Options,
				ascends = this.Ascends,
				checks = this.Checks,
				descends = this.Descends,
				keys = this.Keys,
				keywords = this.Keywords
			};
		}
    }
}
