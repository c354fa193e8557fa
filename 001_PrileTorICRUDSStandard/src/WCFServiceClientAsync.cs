/*
 * Adds the Begin/End asynchronous WCF contract to WCFServiceClient, passing each call straight to
 * a channel built from a second ChannelFactory for IWCFServiceAsync<T>. The WCFAsyncService
 * property mirrors the synchronous one: it creates the channel on first use, hooks its Faulted
 * event, and after a fault aborts and clears it so the next call rebuilds it. Disconnect tears
 * down whichever of the two channels currently exists. Callers pair each Begin call with its End
 * call on the returned IAsyncResult.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    public partial class WCFServiceClient<T> : IWCFServiceAsync<T>
    {
        /// <summary>
        /// Stays null for instances built with the synchronous-factory constructor, in which case
        /// every Begin/End call fails in the WCFAsyncService getter.
        /// </summary>
        private ChannelFactory<IWCFServiceAsync<T>> m_FactoryServiceAsync = null;
        protected IWCFServiceAsync<T> m_WCFAsyncService = null;
        /// <summary>
        /// Sets only the async factory, so on this instance the synchronous Create, Read and the
        /// other methods have no factory to build a channel from.
        /// </summary>
        public WCFServiceClient(ChannelFactory<IWCFServiceAsync<T>> iWCFServiceFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryServiceAsync = iWCFServiceFactory;
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }

        public ChannelFactory<IWCFServiceAsync<T>> FactoryServiceAsync
        {
            get { return m_FactoryServiceAsync; }
        }

        /// <summary>
        /// Created on first access, and recreated after a fault because the Faulted handler resets
        /// the field.
        /// </summary>
        protected virtual IWCFServiceAsync<T> WCFAsyncService
        {
            get
            {
                if (m_WCFAsyncService == null)
                {
                    m_WCFAsyncService = FactoryServiceAsync.CreateChannel();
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
        /// Aborts instead of closing because a faulted channel cannot be closed normally; clearing
        /// the field forces a new channel on the next call.
        /// </summary>
        protected virtual void m_WCFAsyncService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= new EventHandler(m_WCFAsyncService_Faulted);
            ((ICommunicationObject)sender).Abort();

            m_WCFAsyncService = null;  // create new

        }
        /// <summary>
        /// Tests the fields rather than the properties, so it never creates a channel only to tear
        /// it down. Inside each branch the getter returns the existing channel.
        /// </summary>
        public virtual void Disconnect()
        {
            if (m_WCFService != null)
            {
                ((ICommunicationObject)WCFService).Faulted -= new EventHandler(m_WCFService_Faulted);
                ((ICommunicationObject)WCFService).Abort();
                // After this, the next synchronous call creates a fresh channel, so Disconnect
                // does not stop the client from being used again.
                m_WCFService = null;
            }

            if (m_WCFAsyncService != null)
            {
                ((ICommunicationObject)WCFAsyncService).Faulted -= new EventHandler(m_WCFAsyncService_Faulted);
                ((ICommunicationObject)WCFAsyncService).Abort();
                m_WCFAsyncService = null;
            }
        }

        #region IServiceAsync Members

        public IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, object state)
        {
            // The state object and callback pass through unchanged, so the callback receives
            // exactly what the caller supplied.
            return WCFAsyncService.BeginCreate(contentObject, cb, state);
        }

        public T EndCreate(IAsyncResult asyncResult)
        {
            // The End call goes to whichever channel WCFAsyncService holds at that moment, so it
            // must still be the channel that began the call.
            return WCFAsyncService.EndCreate(asyncResult);
        }

        public IAsyncResult BeginRead(object id, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginRead(id, cb, state);
        }

        public T EndRead(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndRead(asyncResult);
        }

        public IAsyncResult BeginUpdate(T contentObject, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginUpdate(contentObject, cb, state);
        }

        public T EndUpdate(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndUpdate(asyncResult);
        }

        public IAsyncResult BeginDelete(T contentObject, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginDelete(contentObject, cb, state);
        }

        public T EndDelete(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndDelete(asyncResult);
        }

        public IAsyncResult BeginList(SearchInput searchInput, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginList(searchInput, cb, state);
        }

        public List<T> EndList(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndList(asyncResult);
        }

        public IAsyncResult BeginMethod(string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethod(target, cb, state);
        }

        public object EndMethod(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethod(asyncResult);
        }

        public IAsyncResult BeginMethodObject(object contentObject, string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethodObject(contentObject, target, cb, state);
        }

        public object EndMethodObject(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodObject(asyncResult);
        }

        public IAsyncResult BeginMethodContent(T contentObject, string target, AsyncCallback asyncCallback, object state)
        {
            return WCFAsyncService.BeginMethodContent(contentObject, target, asyncCallback, state);
        }

        public T EndMethodContent(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodContent(asyncResult);
        }

        public IAsyncResult BeginMethodContentList(List<T> contentObjects, string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethodContentList(contentObjects, target, cb, state);
        }

        public List<T> EndMethodContentList(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodContentList(asyncResult);
        }

        public IAsyncResult BeginMethodSearch(SearchInput searchInputObject, string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethodSearch(searchInputObject, target, cb, state);
        }

        public T EndMethodSearch(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodSearch(asyncResult);
        }

        public IAsyncResult BeginMethodSearchList(SearchInput searchInputObject, string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethodSearchList(searchInputObject, target, cb, state);
        }

        public List<T> EndMethodSearchList(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodSearchList(asyncResult);
        }

        public IAsyncResult BeginMethodSearchObject(SearchInput searchInputObject, string target, AsyncCallback cb, object state)
        {
            return WCFAsyncService.BeginMethodSearchObject(searchInputObject, target, cb, state);
        }

        public object EndMethodSearchObject(IAsyncResult asyncResult)
        {
            return WCFAsyncService.EndMethodSearchObject(asyncResult);
        }
        #endregion
    }
}
