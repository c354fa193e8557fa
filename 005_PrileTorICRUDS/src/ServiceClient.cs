/*
 * WCF client for a generic CRUD service, offering three calling styles over the same contract. The
 * plain methods block on a channel from the IService<T> factory. The *Async methods run those
 * plain methods on a thread-pool thread through delegate BeginInvoke, then deliver the result, or
 * a null object with an error flag, through the events inherited from AbstractServiceClient<T>.
 * The Begin/End pairs pass straight through to a channel from the IServiceAsync<T> factory.
 * Channels are created lazily, dropped when they fault or on Disconnect, and recreated on next
 * use; the factory passed to the constructor decides which styles work.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS
{
    public class ServiceClient<T>: AbstractServiceClient<T> where T : class
    {
        /// <summary>
        /// Only one of the two factories is set, by whichever constructor ran; the other stays
        /// null.
        /// </summary>
        private ChannelFactory<IService<T>> m_FactoryService = null;
        private ChannelFactory<IServiceAsync<T>> m_FactoryServiceAsync = null;
        /// <summary>
        /// Cached channel; null means the next CRUDService access creates a new one.
        /// </summary>
        protected IService<T> m_CRUDService = null;
        /// <summary>
        /// Guards creation of the synchronous channel so that concurrent callers, such as several
        /// *Async calls at once, share one channel instead of each creating their own.
        /// </summary>
        private Object m_ServiceChannelInstantiationLock = new Object();
        protected IServiceAsync<T> m_CRUDAsyncService = null;

        /// <summary>
        /// Leaves both factories null, so a subclass must supply channels through the CRUDService
        /// or CRUDAsyncService setters or override those properties.
        /// </summary>
        protected ServiceClient() { }
        /// <summary>
        /// Enables the plain and *Async methods; ServiceEntityMessageTitle goes into their progress
        /// messages, e.g. "Creating new Customer..." when the title is "Customer".
        /// </summary>
        public ServiceClient(ChannelFactory<IService<T>> channelFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryService = channelFactory;
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }
        /// <summary>
        /// Enables only the Begin/End methods; a plain or *Async call on such an instance fails
        /// because FactoryService is null.
        /// </summary>
        public ServiceClient(ChannelFactory<IServiceAsync<T>> channelFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryServiceAsync = channelFactory;
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }

        public ChannelFactory<IService<T>> FactoryService { get => m_FactoryService; }
        public ChannelFactory<IServiceAsync<T>> FactoryServiceAsync { get => m_FactoryServiceAsync; }
        /// <summary>
        /// Creates the channel on first use and hooks Faulted so a broken channel is dropped; the
        /// lock makes the null check and the creation one step.
        /// </summary>
        protected virtual IService<T> CRUDService
        {
            get
            {
                lock (m_ServiceChannelInstantiationLock)
                {
                    if (m_CRUDService == null)
                    {
                        m_CRUDService = FactoryService.CreateChannel();
                        ((ICommunicationObject)m_CRUDService).Faulted += new EventHandler(m_CRUDService_Faulted);
                    }
                    return m_CRUDService;
                }
            }
            // Replaces the cached channel without touching Faulted subscriptions.
            set
            {
                m_CRUDService = value;
            }
        }
        /// <summary>
        /// A faulted WCF channel cannot be used again, so it is unhooked, aborted and cleared; the
        /// next CRUDService access builds a new channel from the same factory.
        /// </summary>
        protected virtual void m_CRUDService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= new EventHandler(m_CRUDService_Faulted);
            ((ICommunicationObject)sender).Abort();
            m_CRUDService = null;
        }

        /// <summary>
        /// Same lazy creation for the Begin/End channel, from FactoryServiceAsync.
        /// </summary>
        protected virtual IServiceAsync<T> CRUDAsyncService
        {
            get
            {
                if (m_CRUDAsyncService == null)
                {
                    m_CRUDAsyncService = FactoryServiceAsync.CreateChannel();
                    ((ICommunicationObject)m_CRUDAsyncService).Faulted += new EventHandler(m_CRUDAsyncService_Faulted);
                }
                return m_CRUDAsyncService;
            }
            set
            {
                m_CRUDAsyncService = value;
            }
        }
        /// <summary>
        /// Drops a faulted asynchronous channel the same way.
        /// </summary>
        protected virtual void m_CRUDAsyncService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= new EventHandler(m_CRUDAsyncService_Faulted);
            ((ICommunicationObject)sender).Abort();
            m_CRUDAsyncService = null;
        }

        /// <summary>
        /// Aborts whichever channels exist and clears them; the client stays usable, since the next
        /// call creates a new channel, and calling it twice does nothing more because each branch
        /// checks for null.
        /// </summary>
        public virtual void Disconnect()
        {
            if (m_CRUDService != null)
            {
                ((ICommunicationObject)m_CRUDService).Faulted -= new EventHandler(m_CRUDService_Faulted);
                ((ICommunicationObject)m_CRUDService).Abort();
                m_CRUDService = null;
            }
            if (m_CRUDAsyncService != null)
            {
                ((ICommunicationObject)m_CRUDAsyncService).Faulted -= new EventHandler(m_CRUDAsyncService_Faulted);
                ((ICommunicationObject)m_CRUDAsyncService).Abort();
                m_CRUDAsyncService = null;
            }
        }

        /// <summary>
        /// Blocking call on the cached channel; communication and service errors reach the caller,
        /// and a channel that faulted is replaced on the next call.
        /// </summary>
        public T Create(T contentObject)
        {
            try
            {
                return CRUDService.Create(contentObject);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// id is sent as given, so its runtime type must be one the contract can serialize.
        /// </summary>
        public T Read(object id)
        {
            try
            {
                return CRUDService.Read(id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public T Update(T contentObject)
        {
            try
            {
                return CRUDService.Update(contentObject);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public T Delete(T contentObject)
        {
            try
            {
                return CRUDService.Delete(contentObject);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the service's list for the given criteria; see SearchInput.
        /// </summary>
        public List<T> List(SearchInput searchInput)
        {
            try
            {
                return CRUDService.List(searchInput);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Sends target to the service's Method operation and returns its object result.
        /// </summary>
        public object Method(string target)
        {
            try
            {
                return CRUDService.Method(target);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public object MethodObject(object contentObject, string target)
        {
            try
            {
                return CRUDService.MethodObject(contentObject, target);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region async
        /// <summary>
        /// Returns at once after the start message; the blocking Create then runs on a thread-pool
        /// thread and CreateCallback reports the outcome. The delegate is passed as async state
        /// because EndInvoke must be called on the same delegate that began the call.
        /// </summary>
        public void CreateAsync(T contentObject)
        {
            ReportMessage(new ActionMessage { Message = $"Creating new {ServiceEntityMessageTitle}...", MethodType = MethodType.CreateAsync });
            CRUDContentDelegate method = new CRUDContentDelegate(this.Create);
            method.BeginInvoke(contentObject, new AsyncCallback(CreateCallback), method);
        }
        /// <summary>
        /// Runs on the thread-pool thread, so OnContentObject handlers must marshal to a UI thread
        /// themselves. EndInvoke rethrows any exception from Create; in that case only
        /// OnContentObject fires, with null and Exception true, and no success message is sent.
        /// </summary>
        public void CreateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate method = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                var createdObject = method.EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Created successfully.", MethodType = MethodType.CreateCallBack });
                ReportContentObject(createdObject, new MethodEventArgs { MethodType = MethodType.CreateAsync });
            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.CreateAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Same pattern as CreateAsync, wrapping Read; CRUDObjectDelegate fits because Read takes
        /// an object.
        /// </summary>
        public void ReadAsync(object id)
        {
            ReportMessage(new ActionMessage { Message = $"Reading existing {ServiceEntityMessageTitle}...", MethodType = MethodType.ReadAsync });
            CRUDObjectDelegate method = new CRUDObjectDelegate(this.Read);
            method.BeginInvoke(id, new AsyncCallback(ReadCallback), method);
        }
        /// <summary>
        /// On success the event carries the read object with MethodType ReadAsync, while the
        /// message before it uses ReadCallBack.
        /// </summary>
        public void ReadCallback(IAsyncResult iResult)
        {
            CRUDObjectDelegate method = (CRUDObjectDelegate)iResult.AsyncState;
            try
            {
                var readObject = method.EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Read successfully.", MethodType = MethodType.ReadCallBack });
                ReportContentObject(readObject, new MethodEventArgs { MethodType = MethodType.ReadAsync });
            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.ReadAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }
        /// <summary>
        /// Same pattern, wrapping Update.
        /// </summary>
        public void UpdateAsync(T contentObject)
        {
            ReportMessage(new ActionMessage { Message = $"Updating existing {ServiceEntityMessageTitle}...", MethodType = MethodType.UpdateAsync });
            CRUDContentDelegate method = new CRUDContentDelegate(this.Update);
            method.BeginInvoke(contentObject, new AsyncCallback(UpdateCallback), method);
        }
        /// <summary>
        /// Reports the updated object, or null with the error text.
        /// </summary>
        public void UpdateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate method = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                var updatedObject = method.EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Updated successfully.", MethodType = MethodType.UpdateCallBack });
                ReportContentObject(updatedObject, new MethodEventArgs { MethodType = MethodType.UpdateAsync });
            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.UpdateAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Same pattern, wrapping Delete.
        /// </summary>
        public void DeleteAsync(T contentObject)
        {
            ReportMessage(new ActionMessage { Message = $"Deleting existing {ServiceEntityMessageTitle}...", MethodType = MethodType.DeleteAsync });
            CRUDContentDelegate method = new CRUDContentDelegate(this.Delete);
            method.BeginInvoke(contentObject, new AsyncCallback(DeleteCallback), method);
        }
        /// <summary>
        /// Reports the object the service returned from Delete, or null with the error text.
        /// </summary>
        public void DeleteCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate method = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                var deletedObject = method.EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Deleted successfully.", MethodType = MethodType.DeleteCallBack });
                ReportContentObject(deletedObject, new MethodEventArgs { MethodType = MethodType.DeleteAsync });
            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.DeleteAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Unlike the other *Async starts, this message leaves out ServiceEntityMessageTitle.
        /// </summary>
        public void ListAsync(SearchInput queryObject)
        {
            ReportMessage(new ActionMessage { Message = $"Listing ...", MethodType = MethodType.ListAsync });
            CRUDSearchListDelegate method = new CRUDSearchListDelegate(this.List);
            method.BeginInvoke(queryObject, new AsyncCallback(ListCallback), method);
        }
        /// <summary>
        /// Delivers through OnContentObjectList; on failure the list is null, not empty.
        /// </summary>
        public void ListCallback(IAsyncResult iResult)
        {
            CRUDSearchListDelegate method = (CRUDSearchListDelegate)iResult.AsyncState;
            try
            {
                var resultObject = method.EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Listed successfully.", MethodType = MethodType.ListCallBack });
                ReportContentObjectList(resultObject, new MethodEventArgs { MethodType = MethodType.ListAsync });
            }
            catch (Exception ex)
            {
                ReportContentObjectList(null, new MethodEventArgs { MethodType = MethodType.ListAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Packs the delegate and the target into a MethodStateObject so the callback can end the
        /// call and tell listeners which target it answered.
        /// </summary>
        public void MethodAsync(string target)
        {
            ReportMessage(new ActionMessage { Message = $"Processing {ServiceEntityMessageTitle} ...", MethodType = MethodType.MethodAsync });
            CRUDMethodDelegate method = new CRUDMethodDelegate(this.Method);
            MethodStateObject stateObject = new MethodStateObject { DelegateObject = method, MethodInput = new MethodInput { Target = target } };
            method.BeginInvoke(target, new AsyncCallback(MethodCallback), stateObject);
        }
        /// <summary>
        /// The target is echoed in MethodInput only on success; the failure event leaves it out, so
        /// listeners cannot match a failed call by its target.
        /// </summary>
        public void MethodCallback(IAsyncResult iResult)
        {
            MethodStateObject stateObject = (MethodStateObject)iResult.AsyncState;
            try
            {
                var resultObject = ((CRUDMethodDelegate)stateObject.DelegateObject).EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Completed successfully.", MethodType = MethodType.MethodCallBack });
                ReportObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception ex)
            {
                ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }
        /// <summary>
        /// Same as MethodAsync with an extra content object; only the target is kept in the state
        /// object.
        /// </summary>
        public void MethodObjectAsync(object contentObject, string target)
        {
            ReportMessage(new ActionMessage { Message = $"Processing {ServiceEntityMessageTitle} ...", MethodType = MethodType.MethodObjectAsync });
            CRUDMethodObjectDelegate method = new CRUDMethodObjectDelegate(this.MethodObject);
            MethodStateObject stateObject = new MethodStateObject { DelegateObject = method, MethodInput = new MethodInput { Target = target } };
            method.BeginInvoke(contentObject, target, new AsyncCallback(MethodObjectCallback), stateObject);
        }
        /// <summary>
        /// Mirrors MethodCallback, ending the call through the two-argument delegate type.
        /// </summary>
        public void MethodObjectCallback(IAsyncResult iResult)
        {
            MethodStateObject stateObject = (MethodStateObject)iResult.AsyncState;
            try
            {
                var resultObject = ((CRUDMethodObjectDelegate)stateObject.DelegateObject).EndInvoke(iResult);
                ReportMessage(new ActionMessage { Message = $"Completed successfully.", MethodType = MethodType.MethodObjectCallBack });
                ReportObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception ex)
            {
                ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }
        #endregion

        #region begin-end async
        /// <summary>
        /// The Begin/End pairs pass straight to the IServiceAsync&lt;T&gt; channel with no messages
        /// or events; the caller must hand the IAsyncResult to the matching End method, usually
        /// from cb.
        /// </summary>
        public IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginCreate(contentObject, cb, state);
        }
        /// <summary>
        /// Returns the created object or rethrows the service error.
        /// </summary>
        public T EndCreate(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndCreate(iResult);
        }
        public IAsyncResult BeginRead(object id, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginRead(id, cb, state);
        }
        public T EndRead(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndRead(iResult);
        }
        public IAsyncResult BeginUpdate(T contentObject, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginUpdate(contentObject, cb, state);
        }
        public T EndUpdate(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndUpdate(iResult);
        }

        public IAsyncResult BeginDelete(T contentObject, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginDelete(contentObject, cb, state);
        }
        public T EndDelete(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndDelete(iResult);
        }

        /// <summary>
        /// Runs over the asynchronous channel; the query must serialize, see the KnownType list on
        /// SearchInput.
        /// </summary>
        public IAsyncResult BeginList(SearchInput queryObject, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginList(queryObject, cb, state);
        }
        public List<T> EndList(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndList(iResult);
        }

        /// <summary>
        /// Method and MethodObject likewise pass their arguments through unchanged.
        /// </summary>
        public IAsyncResult BeginMethod(string target, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginMethod(target, cb, state);
        }
        public object EndMethod(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndMethod(iResult);
        }

        public IAsyncResult BeginMethodObject(object contentObject, string target, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginMethodObject(contentObject, target, cb, state);
        }
        public object EndMethodObject(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndMethodObject(iResult);
        }
        #endregion
    }
}
