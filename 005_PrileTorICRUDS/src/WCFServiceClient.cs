/*
 * Wraps WCF channels for an entity type T and offers its create, read, update, delete, list and
 * target-named operations in three styles. The synchronous methods call a channel built lazily
 * from the synchronous factory. The ...Async methods run those same synchronous methods through
 * delegate BeginInvoke, and their callbacks send a progress message and the result or error text
 * through the base class Report methods. The Begin/End pairs forward straight to a second channel
 * built from the asynchronous factory. Each constructor stores only one factory, so an instance
 * serves either the synchronous and delegate-based methods or the Begin/End pairs. A faulted
 * channel unsubscribes itself, is aborted and is cleared so the next property read creates a new
 * one, and Disconnect does the same for both channels on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace PrileTor.ICRUDS
{
	/// <summary>
	/// Base class that is used for access to Interface-derived WCF services. 
	/// Inherits from ServiceClient for 
	/// client-server division. 
	/// </summary>
	public class WCFServiceClient<T>: ServiceClient<T>
		where T : class
	{
		#region Service access methods
		/// <summary>
		/// Factory for the synchronous contract; only the first constructor sets it, so on an
		/// instance made with the asynchronous factory it stays null and WCFService cannot create a
		/// channel.
		/// </summary>
		private ChannelFactory<IWCFService<T>> m_FactoryService = null;

		public ChannelFactory<IWCFService<T>> FactoryService
		{
			get
			{
				return m_FactoryService;
			}
		}

		/// <summary>
		/// Factory for the Begin/End contract; only the second constructor sets it, so
		/// WCFAsyncService and every Begin/End wrapper depend on an instance made with that
		/// constructor.
		/// </summary>
		private ChannelFactory<IWCFServiceAsync<T>> m_FactoryServiceAsync = null;

		public ChannelFactory<IWCFServiceAsync<T>> FactoryServiceAsync
		{
			get
			{
				return m_FactoryServiceAsync;
			}
		}

		/// <summary>
		/// Cached synchronous channel shared by all the synchronous methods and, through them, by
		/// the delegate-based ...Async methods; null means the next WCFService read creates a fresh
		/// one.
		/// </summary>
		protected IWCFService<T> m_WCFService = null;
		/// <summary>
		/// Service proxy image to serve as data holder for the proxy service behavior as client.
		/// </summary>
		protected virtual IWCFService<T> WCFService
		{
			get
			{
				// Without the lock, two threads reading the property at once, such as two
				// delegate-based calls on pool threads, could each create a channel; one would
				// then stay subscribed but unreferenced.
				lock (m_ServiceChannelInstantiationLock)
				{
					if (m_WCFService == null)
					{
						// Subscribing to Faulted lets a broken channel clear itself, so later
						// calls get a new channel instead of one that can no longer send.
						m_WCFService = this.FactoryService.CreateChannel();
						((ICommunicationObject)m_WCFService).Faulted += new EventHandler(m_WCFService_Faulted);
					}
					return m_WCFService;
				}
			}
			// A channel assigned here gets no Faulted handler, so only Disconnect or another
			// assignment replaces it.
			set
			{
				m_WCFService = value;
			}
		}
		/// <summary>
		/// Guards only the lazy creation inside the WCFService getter.
		/// </summary>
		private object m_ServiceChannelInstantiationLock = new object();
		/// <summary>
		/// Runs when the channel raises Faulted. A new EventHandler for the same method removes the
		/// earlier subscription, because delegates compare by target and method. Abort is used
		/// because a faulted channel cannot be closed normally. Clearing the field makes the next
		/// WCFService read build a replacement.
		/// </summary>
		protected virtual void m_WCFService_Faulted(object sender, EventArgs args)
		{
			((ICommunicationObject)sender).Faulted -= new EventHandler(m_WCFService_Faulted);
			((ICommunicationObject)sender).Abort();
			m_WCFService = null;
		}

		/// <summary>
		/// Cached Begin/End channel, created lazily by WCFAsyncService and cleared by
		/// m_WCFAsyncService_Faulted or Disconnect.
		/// </summary>
		protected IWCFServiceAsync<T> m_WCFAsyncService = null;
		/// <summary>
		/// Service proxy image to serve as data holder for the proxy service behavior as client.
		/// </summary>
		protected virtual IWCFServiceAsync<T> WCFAsyncService
		{
			// On first read it creates the channel from FactoryServiceAsync and subscribes the
			// fault handler, mirroring WCFService.
			get
			{
				if (m_WCFAsyncService == null)
				{
					m_WCFAsyncService = this.FactoryServiceAsync.CreateChannel();
					((ICommunicationObject)m_WCFAsyncService).Faulted += new EventHandler(m_WCFAsyncService_Faulted);
				}

				return m_WCFAsyncService;
			}
			set
			{
				m_WCFAsyncService = value;
			}
		}
		/// <summary>
		/// Mirrors m_WCFService_Faulted for the Begin/End channel: it unsubscribes, aborts and
		/// clears, so the next WCFAsyncService read reconnects.
		/// </summary>
		protected virtual void m_WCFAsyncService_Faulted(object sender, EventArgs args)
		{
			((ICommunicationObject)sender).Faulted -= new EventHandler(m_WCFAsyncService_Faulted);
			((ICommunicationObject)sender).Abort();
			m_WCFAsyncService = null;
		}

		/// <summary>
		/// Drops both channels the same way the fault handlers do. The factories are kept, so any
		/// later call builds new channels.
		/// </summary>
		public override void Disconnect()
		{
			// Each channel is touched only if it exists, so calling Disconnect before any call, or
			// twice, does nothing.
			if (m_WCFService != null)
			{
				((ICommunicationObject)m_WCFService).Faulted -= new EventHandler(m_WCFService_Faulted);
				((ICommunicationObject)m_WCFService).Abort();
				m_WCFService = null;
			}
			if (m_WCFAsyncService != null)
			{
				((ICommunicationObject)m_WCFAsyncService).Faulted -= new EventHandler(m_WCFAsyncService_Faulted);
				((ICommunicationObject)m_WCFAsyncService).Abort();
				m_WCFAsyncService = null;
			}
		}
		#endregion
		#region CRUD service methods : synchronous
		/// <summary>
		/// Builds a client for the synchronous contract. serviceEntityMessageTitle fills the
		/// progress messages; for example "Book" gives "Creating new Book...", and the empty
		/// default gives "Creating new ...".
		/// </summary>
		public WCFServiceClient(ChannelFactory<IWCFService<T>> iWCFServiceFactory, string serviceEntityMessageTitle = "")
		{
			m_FactoryService = iWCFServiceFactory;
			this.ServiceEntityMessageTitle = serviceEntityMessageTitle;
		}
		/// <summary>
		/// Builds a client for the Begin/End contract; the synchronous factory stays null.
		/// </summary>
		public WCFServiceClient(ChannelFactory<IWCFServiceAsync<T>> iWCFServiceFactory, string serviceEntityMessageTitle = "")
		{
			m_FactoryServiceAsync = iWCFServiceFactory;
			this.ServiceEntityMessageTitle = serviceEntityMessageTitle;
		}
		/// <summary>
		/// Sends contentObject through the synchronous channel and returns the service's result.
		/// Exceptions reach the caller, which for CreateAsync is CreateCallback through EndInvoke.
		/// </summary>
		public T Create(T contentObject)
		{
			try
			{
				return WCFService.Create(contentObject);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		/// <summary>
		/// Fetches by id through the synchronous channel; ReadAsync runs this on a worker thread.
		/// </summary>
		public T Read(object id)
		{
			try
			{
				return WCFService.Read(id);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		public T Update(T contentObject)
		{
			try
			{
				return WCFService.Update(contentObject);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		public T Delete(T contentObject)
		{
			try
			{
				return WCFService.Delete(contentObject);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		/// <summary>
		/// Returns the service's list for searchInput; ListAsync reports it through
		/// ReportContentObjectList.
		/// </summary>
		public List<T> List(SearchInput searchInput)
		{
			try
			{
				return WCFService.List(searchInput);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		/// <summary>
		/// This and the Method... forwards below pass target to the service unchanged; this class
		/// only copies it into MethodInput for the async callbacks.
		/// </summary>
		public object Method(string target)
		{
			try
			{
				return WCFService.Method(target);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		public object MethodObject(object contentObject, string target)
		{
			try
			{
				return WCFService.MethodObject(contentObject, target);
			}
			catch (Exception returnEx)
			{
				throw returnEx;
			}
		}
		/// <summary>
		/// These forwards have no try block, so service exceptions propagate directly.
		/// </summary>
		public T MethodContent(T contentObject, string target)
		{
			return WCFService.MethodContent(contentObject, target);
		}
		public List<T> MethodContentList(List<T> contentObjects, string target)
		{
			return WCFService.MethodContentList(contentObjects, target);
		}
		public T MethodSearch(SearchInput searchInputObject, string target)
		{
			return WCFService.MethodSearch(searchInputObject, target);
		}
		public List<T> MethodSearchList(SearchInput searchInputObject, string target)
		{
			return WCFService.MethodSearchList(searchInputObject, target);
		}
		public Object MethodSearchObject(SearchInput searchInputObject, string target)
		{
			return WCFService.MethodSearchObject(searchInputObject, target);
		}
		#endregion
		#region CRUD service methods: asynchronous
		/// <summary>
		/// Delegate with MethodContent's signature, so that MethodContentAsync can run it through
		/// BeginInvoke.
		/// </summary>
		public delegate T CRUDMethodContentDelegate(T contentObject, string target);
		/// <summary>
		/// Reports a starting message, then runs Create on a thread-pool thread via BeginInvoke and
		/// returns at once. The result arrives only through the Report methods. The delegate is
		/// passed as the async state so CreateCallback can call EndInvoke on that same instance.
		/// </summary>
		public void CreateAsync(T contentObject)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Creating new {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.CreateAsync });
			CRUDContentDelegate iAsyncCaller = new CRUDContentDelegate(this.Create);
			iAsyncCaller.BeginInvoke(contentObject,
				new AsyncCallback(CreateCallback),
				iAsyncCaller);
		}
		/// <summary>
		/// Runs on the worker thread once Create finishes, not on the caller's thread. EndInvoke
		/// returns Create's result or rethrows its exception. On failure, only a null object with
		/// Exception set and the message text is reported, and no completion message is sent.
		/// </summary>
		public void CreateCallback(IAsyncResult iResult)
		{
			CRUDContentDelegate iAsyncCaller = (CRUDContentDelegate)iResult.AsyncState;

			try
			{
				T contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Created successfully.", MethodType = MethodType.CreateCallBack });
				// Tagged CreateAsync, like the starting message, so a listener can pair the result
				// with its request; the message just before uses CreateCallBack.
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.CreateAsync });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.CreateAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same pattern as CreateAsync, running Read with id passed through as object.
		/// </summary>
		public void ReadAsync(object id)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Reading existing {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.ReadAsync });
			CRUDObjectDelegate iAsyncCaller = new CRUDObjectDelegate(this.Read);
			iAsyncCaller.BeginInvoke(id,
				new AsyncCallback(ReadCallback),
				iAsyncCaller);
		}
		/// <summary>
		/// Success reports the read object; failure reports null with the exception text, as in
		/// CreateCallback.
		/// </summary>
		public void ReadCallback(IAsyncResult iResult)
		{
			CRUDObjectDelegate iAsyncCaller = (CRUDObjectDelegate)iResult.AsyncState;
			try
			{
				T contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Read successfully.", MethodType = MethodType.ReadCallBack });
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.ReadAsync });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.ReadAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same pattern as CreateAsync, running Update.
		/// </summary>
		public void UpdateAsync(T contentObject)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Updating existing {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.UpdateAsync });
			CRUDContentDelegate iAsyncCaller = new CRUDContentDelegate(this.Update);
			iAsyncCaller.BeginInvoke(contentObject,
				new AsyncCallback(UpdateCallback),
				iAsyncCaller);
		}
		public void UpdateCallback(IAsyncResult iResult)
		{
			CRUDContentDelegate iAsyncCaller = (CRUDContentDelegate)iResult.AsyncState;
			try
			{
				T contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Updated successfully.", MethodType = MethodType.UpdateCallBack });
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.UpdateAsync });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.UpdateAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same pattern as CreateAsync, running Delete.
		/// </summary>
		public void DeleteAsync(T contentObject)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Deleting existing {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.DeleteAsync });
			CRUDContentDelegate iAsyncCaller = new CRUDContentDelegate(this.Delete);
			iAsyncCaller.BeginInvoke(contentObject,
				new AsyncCallback(DeleteCallback),
				iAsyncCaller);
		}

		public void DeleteCallback(IAsyncResult iResult)
		{
			CRUDContentDelegate iAsyncCaller = (CRUDContentDelegate)iResult.AsyncState;
			try
			{
				T contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Deleted successfully.", MethodType = MethodType.DeleteCallBack });
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.DeleteAsync });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.DeleteAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same pattern, but the starting message omits ServiceEntityMessageTitle.
		/// </summary>
		public void ListAsync(SearchInput queryObject)
		{
			ReportMessage(new ActionMessage() { Message = "Listing ...", MethodType = MethodType.ListAsync });
			CRUDSearchListDelegate iAsyncCaller = new CRUDSearchListDelegate(this.List);
			iAsyncCaller.BeginInvoke(queryObject,
				new AsyncCallback(ListCallback),
				iAsyncCaller);
		}

		/// <summary>
		/// Results and errors go to ReportContentObjectList, not ReportContentObject, because the
		/// payload is a list.
		/// </summary>
		public void ListCallback(IAsyncResult iResult)
		{
			CRUDSearchListDelegate iAsyncCaller = (CRUDSearchListDelegate)iResult.AsyncState;
			try
			{
				List<T> contentObjects = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Listed successfully.", MethodType = MethodType.ListCallBack });
				ReportContentObjectList(contentObjects, new MethodEventArgs() { MethodType = MethodType.ListAsync });
			}
			catch (Exception returnEx)
			{
				ReportContentObjectList(null, new MethodEventArgs() { MethodType = MethodType.ListAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// The delegate and target are wrapped in a MethodStateObject. The callback can then end
		/// the call and also attach MethodInput.Target to the result, so listeners can tell apart
		/// results for different targets on one client.
		/// </summary>
		public void MethodAsync(string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing {0} ...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodAsync });
			CRUDMethodDelegate iAsyncCaller = new CRUDMethodDelegate(this.Method);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(target,
				new AsyncCallback(MethodCallback),
				iStateObject);
		}
		public void MethodCallback(IAsyncResult iResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)iResult.AsyncState;
			try
			{
				// The cast sits inside the try, so a state holding the wrong delegate type is
				// reported as an error result.
				CRUDMethodDelegate iAsyncCaller = (CRUDMethodDelegate)iStateObject.DelegateObject;
				Object contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodCallBack });
				ReportObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				// The error report carries no MethodInput, so a failed call cannot be matched to
				// its target through the event arguments.
				ReportObject(null, new MethodEventArgs() { MethodType = MethodType.MethodAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same state-object pattern as MethodAsync; contentObject goes to the service untyped, and
		/// the result is reported through ReportObject.
		/// </summary>
		public void MethodObjectAsync(object contentObject, string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing {0} ...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodObjectAsync });
			CRUDMethodObjectDelegate iAsyncCaller = new CRUDMethodObjectDelegate(this.MethodObject);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(contentObject, target,
				new AsyncCallback(MethodObjectCallback),
				iStateObject);
		}
		public void MethodObjectCallback(IAsyncResult iResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)iResult.AsyncState;
			try
			{
				CRUDMethodObjectDelegate iAsyncCaller = (CRUDMethodObjectDelegate)iStateObject.DelegateObject;
				Object contentObject = iAsyncCaller.EndInvoke(iResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodObjectCallBack });
				ReportObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodObjectAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportObject(null, new MethodEventArgs() { MethodType = MethodType.MethodObjectAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Same state-object pattern, with a T in and a T out, reported through
		/// ReportContentObject.
		/// </summary>
		public void MethodContentAsync(T contentObject, string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodContentAsync });
			CRUDMethodContentDelegate iAsyncCaller = new CRUDMethodContentDelegate(this.MethodContent);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(contentObject, target,
				new AsyncCallback(MethodContentCallback),
				iStateObject);
		}
		public void MethodContentCallback(IAsyncResult asyncResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)asyncResult.AsyncState;
			try
			{
				CRUDMethodContentDelegate iAsyncCaller = (CRUDMethodContentDelegate)iStateObject.DelegateObject;
				T contentObject = iAsyncCaller.EndInvoke(asyncResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodContentCallBack });
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodContentAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.MethodContentAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Delegate with MethodContentList's signature, used only by MethodContentListAsync.
		/// </summary>
		public delegate List<T> CRUDMethodContentListDelegate(List<T> contentObjects, string target);
		public void MethodContentListAsync(List<T> contentObjects, string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodContentListAsync });
			CRUDMethodContentListDelegate iAsyncCaller = new CRUDMethodContentListDelegate(this.MethodContentList);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(contentObjects, target,
				new AsyncCallback(MethodContentListCallback),
				iStateObject);
		}
		public void MethodContentListCallback(IAsyncResult asyncResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)asyncResult.AsyncState;
			try
			{
				CRUDMethodContentListDelegate iAsyncCaller = (CRUDMethodContentListDelegate)iStateObject.DelegateObject;
				List<T> contentObjects = iAsyncCaller.EndInvoke(asyncResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodContentListCallBack });
				ReportContentObjectList(contentObjects, new MethodEventArgs() { MethodType = MethodType.MethodContentListAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportContentObjectList(null, new MethodEventArgs() { MethodType = MethodType.MethodContentListAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Delegate with MethodSearch's signature, used only by MethodSearchAsync.
		/// </summary>
		public delegate T CRUDMethodSearchDelegate(SearchInput searchInput, string target);
		public void MethodSearchAsync(SearchInput searchInputObject,string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchAsync });
			CRUDMethodSearchDelegate iAsyncCaller = new CRUDMethodSearchDelegate(this.MethodSearch);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(searchInputObject, target,
				new AsyncCallback(MethodSearchCallback),
				iStateObject);
		}
		public void MethodSearchCallback(IAsyncResult asyncResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)asyncResult.AsyncState;
			try
			{
				CRUDMethodSearchDelegate iAsyncCaller = (CRUDMethodSearchDelegate)iStateObject.DelegateObject;
				T contentObject = iAsyncCaller.EndInvoke(asyncResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchCallBack });
				ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodSearchAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportContentObject(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Delegate with MethodSearchList's signature, used only by MethodSearchListAsync.
		/// </summary>
		public delegate List<T> CRUDMethodSearchListDelegate(SearchInput searchInput, string target);
		public void MethodSearchListAsync(SearchInput searchInputObject, string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchListAsync });
			CRUDMethodSearchListDelegate iAsyncCaller = new CRUDMethodSearchListDelegate(this.MethodSearchList);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(
				searchInputObject, target,
				new AsyncCallback(MethodSearchListCallback),
				iStateObject);
		}
		public void MethodSearchListCallback(IAsyncResult asyncResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)asyncResult.AsyncState;
			try
			{
				CRUDMethodSearchListDelegate iAsyncCaller = (CRUDMethodSearchListDelegate)iStateObject.DelegateObject;
				List<T> contentObjects = iAsyncCaller.EndInvoke(asyncResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchListCallBack });
				ReportContentObjectList(contentObjects, new MethodEventArgs() { MethodType = MethodType.MethodSearchListAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportContentObjectList(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchListAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}

		/// <summary>
		/// Delegate with MethodSearchObject's signature, used only by MethodSearchObjectAsync.
		/// </summary>
		public delegate Object CRUDMethodSearchObjectDelegate(SearchInput searchInputObject, string target);
		public void MethodSearchObjectAsync(SearchInput searchInputObject, string target)
		{
			ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", this.ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchObjectAsync });
			CRUDMethodSearchObjectDelegate iAsyncCaller = new CRUDMethodSearchObjectDelegate(this.MethodSearchObject);
			MethodStateObject iStateObject = new MethodStateObject() { DelegateObject = iAsyncCaller, MethodInput = new MethodInput() { Target = target } };
			iAsyncCaller.BeginInvoke(
				searchInputObject, target,
				new AsyncCallback(MethodSearchObjectCallback),
				iStateObject);
		}
		/// <summary>
		/// An untyped result goes to ReportObject with the target attached; an error goes to
		/// ReportObject with null and no MethodInput.
		/// </summary>
		public void MethodSearchObjectCallback(IAsyncResult asyncResult)
		{
			MethodStateObject iStateObject = (MethodStateObject)asyncResult.AsyncState;
			try
			{
				CRUDMethodSearchObjectDelegate iAsyncCaller = (CRUDMethodSearchObjectDelegate)iStateObject.DelegateObject;
				Object returnObject = iAsyncCaller.EndInvoke(asyncResult);
				ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchObjectCallBack });
				ReportObject(returnObject, new MethodEventArgs() { MethodType = MethodType.MethodSearchObjectAsync, MethodInput = iStateObject.MethodInput });
			}
			catch (Exception returnEx)
			{
				ReportObject(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchObjectAsync, Exception = true, ExceptionMessage = returnEx.Message });
			}
		}
		#endregion
		#region Async
		/// <summary>
		/// The Begin/End pairs skip the delegate pattern and the Report methods. The caller must
		/// pass each IAsyncResult from BeginX to the matching EndX, which returns the result or
		/// throws the service's exception.
		/// </summary>
		public IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginCreate(contentObject, cb, state);
		}

		public T EndCreate(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndCreate(asyncResult);
		}

		public IAsyncResult BeginRead(object id, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginRead(id, cb, state);
		}

		public T EndRead(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndRead(asyncResult);
		}

		public IAsyncResult BeginUpdate(T contentObject, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginUpdate(contentObject, cb, state);
		}

		public T EndUpdate(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndUpdate(asyncResult);
		}

		public IAsyncResult BeginDelete(T contentObject, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginDelete(contentObject, cb, state);
		}

		public T EndDelete(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndDelete(asyncResult);
		}

		public IAsyncResult BeginList(SearchInput searchInput, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginList(searchInput, cb, state);
		}

		public List<T> EndList(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndList(asyncResult);
		}

		/// <summary>
		/// cb and state go to the channel unchanged, so the caller's callback runs when the service
		/// replies.
		/// </summary>
		public IAsyncResult BeginMethod(string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethod(target, cb, state);
		}

		public Object EndMethod(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethod(asyncResult);
		}

		public IAsyncResult BeginMethodObject(object contentObject, string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethodObject(contentObject, target, cb, state);
		}

		public Object EndMethodObject(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodObject(asyncResult);
		}

		/// <summary>
		/// The target string is forwarded with the content, as in the synchronous MethodContent.
		/// </summary>
		public IAsyncResult BeginMethodContent(T contentObject, string target, AsyncCallback asyncCallback, object state)
		{
			return this.WCFAsyncService.BeginMethodContent(contentObject, target, asyncCallback, state);
		}
		public T EndMethodContent(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodContent(asyncResult);
		}

		/// <summary>
		/// The whole list is sent in one call and the service returns a list.
		/// </summary>
		public IAsyncResult BeginMethodContentList(List<T> contentObjects, string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethodContentList(contentObjects, target, cb, state);
		}

		public List<T> EndMethodContentList(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodContentList(asyncResult);
		}

		public IAsyncResult BeginMethodSearch(SearchInput searchInputObject, string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethodSearch(searchInputObject, target, cb, state);
		}

		public T EndMethodSearch(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodSearch(asyncResult);
		}

		public IAsyncResult BeginMethodSearchList(SearchInput searchInputObject, string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethodSearchList(searchInputObject, target, cb, state);
		}

		public List<T> EndMethodSearchList(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodSearchList(asyncResult);
		}

		/// <summary>
		/// Pair with EndMethodSearchObject, which returns an untyped object the caller must cast.
		/// </summary>
		public IAsyncResult BeginMethodSearchObject(SearchInput searchInputObject, string target, AsyncCallback cb, Object state)
		{
			return this.WCFAsyncService.BeginMethodSearchObject(searchInputObject, target, cb, state);
		}

		public Object EndMethodSearchObject(IAsyncResult asyncResult)
		{
			return this.WCFAsyncService.EndMethodSearchObject(asyncResult);
		}
		#endregion
	}
}
