/*
 * Wraps a WCF channel factory for a service over T, with one constructor for a synchronous
 * contract and one for an asynchronous one. Channels are created lazily on first use and dropped
 * when they fault, so the next call opens a new one. The synchronous CRUD and method calls forward
 * to that channel. The *Async methods run those same calls on a worker thread through delegate
 * BeginInvoke, then report progress and results through the base class's ReportMessage,
 * ReportContentObject, ReportContentObjectList and ReportObject. The Begin/End members instead
 * hand the caller's callback straight to the asynchronous channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    /// <summary>
    /// The class constraint on T lets the failure callbacks pass null as the content object.
    /// </summary>
    public class ServiceClient<T> : AbstractServiceClient<T>, IService<T>, ICRUDL<T>, ICRUD<T>, ICRUDM<T>, IServiceAsync<T> where T : class
    {
        public ChannelFactory<IService<T>> FactoryService { get { return m_FactoryService; } }
        public ChannelFactory<IServiceAsync<T>> FactoryServiceAsync { get { return m_FactoryServiceAsync; } }

        /// <summary>
        /// Only one of the two factories is set, by whichever constructor ran; the other stays
        /// null.
        /// </summary>
        private ChannelFactory<IService<T>> m_FactoryService = null;
        private ChannelFactory<IServiceAsync<T>> m_FactoryServiceAsync = null;


        /// <summary>
        /// These cache the channels; null means there is no channel yet or it was discarded after a
        /// fault, and the next property read creates a fresh one.
        /// </summary>
        protected IService<T> m_CRUDService = null;
        protected IServiceAsync<T> m_CRUDAsyncService = null;


        /// <summary>
        /// This constructor serves the synchronous members and the *Async wrappers built on them.
        /// FactoryServiceAsync stays null, so Begin/End calls throw NullReferenceException when
        /// they first try to create a channel.
        /// </summary>
        public ServiceClient(ChannelFactory<IService<T>> channelFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryService = channelFactory;
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }



        /// <summary>
        /// This constructor serves the Begin/End members. FactoryService stays null, so the
        /// synchronous methods throw when CRUDService calls CreateChannel, and the *Async wrappers
        /// report that failure through their callbacks.
        /// </summary>
        public ServiceClient(ChannelFactory<IServiceAsync<T>> channelFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryServiceAsync = channelFactory;
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }




        /// <summary>
        /// Creates the channel on first use and subscribes to Faulted so a broken channel gets
        /// dropped. The setter replaces the cache without subscribing, so a channel set from
        /// outside is not cleared by this class when it faults.
        /// </summary>
        protected virtual IService<T> CRUDService
        {
            get
            {
                if (m_CRUDService == null)
                {
                    m_CRUDService = FactoryService.CreateChannel();
                    ((ICommunicationObject)m_CRUDService).Faulted += m_CRUDService_Faulted;
                }
                return m_CRUDService;
            }
            set
            {
                m_CRUDService = value;
            }
        }



        /// <summary>
        /// Runs when a channel faults: it detaches itself, aborts the channel and clears the cache,
        /// so the next CRUDService read builds a new channel instead of reusing the faulted one. It
        /// clears m_CRUDService whichever channel the sender is.
        /// </summary>
        protected virtual void m_CRUDService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= m_CRUDService_Faulted;
            ((ICommunicationObject)sender).Abort();
            m_CRUDService = null;
        }



        /// <summary>
        /// Same lazy pattern as CRUDService, but over the asynchronous factory.
        /// </summary>
        protected virtual IServiceAsync<T> CRUDAsyncService
        {
            get
            {
                if (m_CRUDAsyncService == null)
                {
                    m_CRUDAsyncService = FactoryServiceAsync.CreateChannel();
                    ((ICommunicationObject)m_CRUDAsyncService).Faulted += m_CRUDAsyncService_Faulted;
                }
                return m_CRUDAsyncService;
            }
            set
            {
                m_CRUDAsyncService = value;
            }
        }



        /// <summary>
        /// Mirrors m_CRUDService_Faulted for the asynchronous channel.
        /// </summary>
        protected virtual void m_CRUDAsyncService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= m_CRUDAsyncService_Faulted;
            ((ICommunicationObject)sender).Abort();
            m_CRUDAsyncService = null;
        }


        /// <summary>
        /// Reading CRUDAsyncService here creates a channel when none exists, only to abort it, and
        /// fails when no async factory was given; the empty catch swallows that.
        /// </summary>
        public virtual void Disconnect()
        {
            try
            {
                // The sync channel is checked through the field, so no channel is created just to
                // be closed. Removing the handler before Abort drops the channel's reference back
                // to this client.
                if (m_CRUDService != null)
                {
                    ((ICommunicationObject)m_CRUDService).Faulted -= m_CRUDService_Faulted;
                    ((ICommunicationObject)m_CRUDService).Abort();
                    m_CRUDService = null;
                }
                if (CRUDAsyncService != null)
                {
                    ((ICommunicationObject)CRUDAsyncService).Faulted -= m_CRUDAsyncService_Faulted;
                    ((ICommunicationObject)CRUDAsyncService).Abort();
                    m_CRUDAsyncService = null;
                }
            }
            catch
            {
               
            }
        }



        //delegates

        public delegate T CRUDContentDelegate(T contentObject);
        /// <summary>
        /// Read takes an Object and returns T, so it binds here through reference return
        /// covariance, which is allowed because T is a class; ReadCallback casts the result back to
        /// T.
        /// </summary>
        public delegate Object CRUDObjectDelegate(Object contentObject);
        /// <summary>
        /// Bound to List for ListAsync, so the callback gets a List&lt;T&gt;.
        /// </summary>
        public delegate List<T> CRUDListDelegate(SearchInput searchInput);
        public delegate Object CRUDMethodDelegate(string target);
        /// <summary>
        /// Bound to MethodObject; the target string travels with the content object.
        /// </summary>
        public delegate Object CRUDMethodObjectDelegate(Object contentObject, string target);


        /// <summary>
        /// The synchronous members forward straight to the cached channel, and the catch rethrows,
        /// so channel and factory exceptions reach the caller. After a fault, the Faulted handler
        /// makes the next call open a new channel.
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
        public T Read(Object id)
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
        /// Returns the channel's list as it is; paging, sorting and filtering all travel inside
        /// SearchInput.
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
        /// Method and MethodObject return Object, so the caller must know what type a given target
        /// produces.
        /// </summary>
        public Object Method(string target)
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

        public Object MethodObject(Object contentObject, string target)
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



        


        //async methods exposed to subscriber clients
        //these methods are multi-threaded asynchronous
        public void CreateAsync(T contentObject)
        {
            // Reports the start, then runs Create on a thread-pool thread through BeginInvoke and
            // returns at once. The delegate itself is the async state, so CreateCallback can call
            // EndInvoke on the same instance.
            ReportMessage(new ActionMessage { Message = string.Format("Creating new {0}...", ServiceEntityMessageTitle), MethodType = MethodType.CreateAsync });
           CRUDContentDelegate createDelegate = Create;
            createDelegate.BeginInvoke(contentObject,CreateCallback, createDelegate);
        }



        /// <summary>
        /// Runs on the worker thread when Create finishes. EndInvoke either returns Create's result
        /// or rethrows its exception. On success a message and the object are reported; on failure
        /// a null object is reported with Exception set and the exception text, so subscribers must
        /// check Exception before using the object.
        /// </summary>
        public void CreateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate createDelegate = iResult.AsyncState as CRUDContentDelegate;
            try
            {
                // If AsyncState is not this delegate type, createDelegate is null, and the
                // NullReferenceException from this line is reported as a failure like any other.
                T contentObject = createDelegate.EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Created successfully.", MethodType = MethodType.CreateCallBack });
                    ReportContentObject(contentObject, new MethodEventArgs { MethodType = MethodType.CreateAsync });


            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.CreateAsync,  Exception = true, ExceptionMessage = ex.Message });

            }
            
        }


        public void ReadAsync(Object id)
        {
            // Uses CRUDObjectDelegate because Read takes an Object id.
            ReportMessage(new ActionMessage { Message = string.Format("Reading existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.ReadAsync });
            CRUDObjectDelegate readDelegate = Read;
            readDelegate.BeginInvoke(id, ReadCallback, readDelegate);

        }

        public void ReadCallback(IAsyncResult iResult)
        {
            CRUDObjectDelegate readDelegate = iResult.AsyncState as CRUDObjectDelegate;
            try
            {
                Object contentObject = readDelegate.EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Read successfully.", MethodType = MethodType.ReadCallBack });
                    // The cast back to T cannot fail for a result of Read, which already returns
                    // T, and a null result stays null.
                    ReportContentObject((T)contentObject, new MethodEventArgs { MethodType = MethodType.ReadAsync });

            }
            catch (Exception ex)
            {
                // On failure only the content report is made; no ActionMessage is sent.
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.ReadAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        public void UpdateAsync(T contentObject)
        {
            // Same begin pattern as CreateAsync, but for Update.
            ReportMessage(new ActionMessage { Message = string.Format("Updating existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.UpdateAsync });
            CRUDContentDelegate updateDelegate = Update;
            updateDelegate.BeginInvoke(contentObject, UpdateCallback, updateDelegate);

        }

        /// <summary>
        /// Same completion pattern as CreateCallback.
        /// </summary>
        public void UpdateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate updateDelegate = iResult.AsyncState as CRUDContentDelegate;
            try
            {
                T contentObject = updateDelegate.EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Updated successfully.", MethodType = MethodType.UpdateCallBack });
                    ReportContentObject(contentObject, new MethodEventArgs { MethodType = MethodType.UpdateAsync });

            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.UpdateAsync, Exception = true, ExceptionMessage = ex.Message });

            }
        }

        public void DeleteAsync(T contentObject)
        {
            // Same begin pattern as CreateAsync, but for Delete.
            ReportMessage(new ActionMessage { Message = string.Format("Deleting existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.DeleteAsync });
            CRUDContentDelegate deleteDelegate = Delete;
            deleteDelegate.BeginInvoke(contentObject, DeleteCallback, deleteDelegate);
        }

        /// <summary>
        /// Same completion pattern as CreateCallback, reporting the object the service returned for
        /// the delete.
        /// </summary>
        public void DeleteCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate deleteDelegate = iResult.AsyncState as CRUDContentDelegate;
            try
            {
                T contentObject = deleteDelegate.EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Deleted successfully.", MethodType = MethodType.DeleteCallBack });
                    ReportContentObject(contentObject, new MethodEventArgs { MethodType = MethodType.DeleteAsync });

            }
            catch (Exception ex)
            {
                ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.DeleteAsync, Exception = true, ExceptionMessage = ex.Message });

            }
        }

        public void ListAsync(SearchInput queryObject)
        {
            // Its message has no entity title, unlike the other wrappers.
            ReportMessage(new ActionMessage { Message = "Listing ...", MethodType = MethodType.ListAsync });
            CRUDListDelegate listDelegate = List;
            listDelegate.BeginInvoke(queryObject, ListCallback, listDelegate);
        }

        /// <summary>
        /// Results go to ReportContentObjectList instead of ReportContentObject.
        /// </summary>
        public void ListCallback(IAsyncResult iResult)
        {
            CRUDListDelegate listDelegate = iResult.AsyncState as CRUDListDelegate;
            try
            {
                List<T> contentObjects = listDelegate.EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Listed successfully.", MethodType = MethodType.ListCallBack });
                    // A null result is passed on as null.
                    ReportContentObjectList(contentObjects, new MethodEventArgs { MethodType = MethodType.ListAsync });


            }
            catch (Exception ex)
            {
                // Failure passes a null list with Exception set, matching the single-object
                // callbacks.
                ReportContentObjectList(null, new MethodEventArgs { MethodType = MethodType.ListAsync, Exception = true, ExceptionMessage = ex.Message });
            }
        }


        public void MethodAsync(string target)
        {
            // Unlike the CRUD wrappers, the async state is a MethodStateObject that holds both the
            // delegate and the target, so the callback can report which target the result belongs
            // to.
            ReportMessage(new ActionMessage { Message = string.Format("Processing {0} ...", ServiceEntityMessageTitle), MethodType = MethodType.MethodAsync });
            CRUDMethodDelegate methodDelegate = Method;

            MethodStateObject methodStateObject = new MethodStateObject { DelegateObject = methodDelegate, MethodInput = new MethodInput { Target = target } };

            methodDelegate.BeginInvoke(target, MethodCallback, methodStateObject);


    }


        /// <summary>
        /// Casts DelegateObject back to CRUDMethodDelegate for EndInvoke. Success attaches the
        /// carried MethodInput to the event args; the failure report leaves MethodInput unset, so a
        /// failed result carries no target.
        /// </summary>
        public void MethodCallback(IAsyncResult iResult)
        {
            MethodStateObject methodStateObject = iResult.AsyncState as MethodStateObject;

            try
            {
                Object contentObject = (methodStateObject.DelegateObject as CRUDMethodDelegate).EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Completed successfully.", MethodType = MethodType.MethodCallBack });
                    ReportObject(contentObject, new MethodEventArgs { MethodType = MethodType.MethodAsync, MethodInput = methodStateObject.MethodInput });

            }
            catch (Exception ex)
            {
                ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodAsync,  Exception = true, ExceptionMessage = ex.Message });

            }



        }

        public void MethodObjectAsync(Object contentObject, string target)
        {
            // Same pattern as MethodAsync, with an object and a target.
            ReportMessage(new ActionMessage { Message = string.Format("Processing {0} ...", ServiceEntityMessageTitle), MethodType = MethodType.MethodObjectAsync });
            CRUDMethodObjectDelegate methodObjectDelegate = MethodObject;

            // Only the target is kept in MethodInput; the content object is not carried to the
            // callback.
            MethodStateObject methodStateObject = new MethodStateObject { DelegateObject = methodObjectDelegate, MethodInput = new MethodInput { Target = target } };


            methodObjectDelegate.BeginInvoke(contentObject, target, MethodObjectCallback, methodStateObject);

        }


        /// <summary>
        /// Same completion pattern as MethodCallback, with the delegate recovered as
        /// CRUDMethodObjectDelegate.
        /// </summary>
        public void MethodObjectCallback(IAsyncResult iResult)
        {
            MethodStateObject methodStateObject = iResult.AsyncState as MethodStateObject;

            try
            {
                Object contentObject = (methodStateObject.DelegateObject as CRUDMethodObjectDelegate).EndInvoke(iResult);

                    ReportMessage(new ActionMessage { Message = "Completed successfully.", MethodType = MethodType.MethodObjectCallBack });
                    ReportObject(contentObject, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync, MethodInput = methodStateObject.MethodInput });

            }
            catch (Exception ex)
            {
                ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync,  Exception = true, ExceptionMessage = ex.Message });

            }



        }
        //native async methods of async interface

        public IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, object state)
        {
            // The Begin/End pairs pass straight to the asynchronous channel with the caller's
            // callback and state, and nothing is reported through the base class. Each End must
            // receive the IAsyncResult returned by its matching Begin.
            return CRUDAsyncService.BeginCreate(contentObject, cb, state);
        }

        public T EndCreate(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndCreate(iResult);
        }


        public IAsyncResult BeginRead(Object id, AsyncCallback cb, object state)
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

        public IAsyncResult BeginList(SearchInput queryObject, AsyncCallback cb, object state)
        {
            // The list query and the caller's state go to the channel unchanged; EndList returns
            // the List<T>.
            return CRUDAsyncService.BeginList(queryObject, cb, state);
        }

        public List<T> EndList(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndList(iResult);
        }


        public IAsyncResult BeginMethod(string target, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginMethod(target, cb, state);
        }

        public Object EndMethod(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndMethod(iResult);
        }

        public IAsyncResult BeginMethodObject(Object contentObject, string target, AsyncCallback cb, object state)
        {
            return CRUDAsyncService.BeginMethodObject(contentObject, target, cb, state);
        }

        public Object EndMethodObject(IAsyncResult iResult)
        {
            return CRUDAsyncService.EndMethodObject(iResult);
        }
    }
}
