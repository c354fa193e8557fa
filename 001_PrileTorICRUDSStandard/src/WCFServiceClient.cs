/*
 * Wraps a WCF channel for a generic CRUD contract, so callers can run create, read, update,
 * delete, list and named-target methods either synchronously or through delegate-based
 * asynchronous calls that report back through events. The synchronous methods all go through the
 * WCFService property, which creates one channel from the stored ChannelFactory on first use and
 * discards it when it faults, so the next call builds a fresh one. Each ...Async method logs a
 * start message with ReportMessage, wraps the matching synchronous method in a delegate and starts
 * it with BeginInvoke. Its paired ...Callback ends the call, logs success, and hands the result to
 * ReportContentObject, ReportContentObjectList or ReportObject. On an exception the callback
 * instead reports null with Exception set and the exception's message. The named-target calls pass
 * a MethodStateObject as async state, so their callbacks can attach the original target to the
 * reported MethodInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    public partial class WCFServiceClient<T> : AbstractServiceClient<T>, IWCFService<T>
        where T : class
    {
        /// <summary>
        /// Source of channels for every synchronous call. It stays null for an instance built with
        /// the constructor that takes an async factory.
        /// </summary>
        private ChannelFactory<IWCFService<T>> m_FactoryService = null;
        /// <summary>
        /// The current channel, created on demand by WCFService and reset to null after a fault.
        /// Because it is protected, Disconnect and subclasses can test it without creating a
        /// channel.
        /// </summary>
        protected IWCFService<T> m_WCFService = null;
        // CRUD delegates
        public delegate T CRUDContentDelegate(T contentObject);
        // read
        public delegate object CRUDObjectDelegate(object contentObject);
        // list
        public delegate List<T> CRUDListDelegate(SearchInput searchInput);
        // method
        public delegate object CRUDMethodDelegate(string target);
        // method object
        public delegate object CRUDMethodObjectDelegate(object contentObject, string target);
        // method content
        public delegate T CRUDMethodContentDelegate(T contentObject, string target);
        // method content list
        public delegate List<T> CRUDMethodContentListDelegate(List<T> contentObjects, string target);
        // method search
        public delegate T CRUDMethodSearchDelegate(SearchInput searchInput, string target);
        // method search list
        public delegate List<T> CRUDMethodSearchListDelegate(SearchInput searchInput, string target);
        /// <summary>
        /// Like the delegates above, this one matches the signature of a synchronous method, here
        /// MethodSearchObject, so an async wrapper can run it with BeginInvoke and collect the
        /// result with EndInvoke.
        /// </summary>
        public delegate object CRUDMethodSearchObjectDelegate(SearchInput searchInput, string target);

        /// <summary>
        /// Read-only; the factory can only be set through the constructor.
        /// </summary>
        public ChannelFactory<IWCFService<T>> FactoryService
        {
            get { return m_FactoryService; }        
        }

        /// <summary>
        /// Creates the channel lazily, so constructing the client opens nothing. The getter
        /// dereferences FactoryService, so it works only when the synchronous-factory constructor
        /// was used.
        /// </summary>
        protected virtual IWCFService<T> WCFService
        {
            get
            {
                if (m_WCFService == null)
                {
                    // The Faulted handler is attached right after creation, so a channel that
                    // faults on any later call is discarded before the next one.
                    m_WCFService = FactoryService.CreateChannel();
                    ((ICommunicationObject)m_WCFService).Faulted += new EventHandler(m_WCFService_Faulted);
                }
                return m_WCFService;
            }
            // A channel assigned here does not get the Faulted subscription that the getter adds,
            // so it is not replaced automatically after a fault.
            set
            {
                m_WCFService = value;
            }
        }
        /// <summary>
        /// A faulted WCF channel cannot be closed normally, so it is unhooked and aborted instead.
        /// </summary>
        protected virtual void m_WCFService_Faulted(object sender, EventArgs args)
        {
            ((ICommunicationObject)sender).Faulted -= new EventHandler(m_WCFService_Faulted);
            ((ICommunicationObject)sender).Abort();

            // Setting the field to null makes the next WCFService access build a new channel from
            // the factory.
            m_WCFService = null;  // create new

        }


        /// <summary>
        /// Only stores the factory and title; the first service call creates the channel.
        /// </summary>
        public WCFServiceClient(ChannelFactory<IWCFService<T>> iWCFServiceFactory, string serviceEntityMessageTitle = "")
        {
            m_FactoryService = iWCFServiceFactory;
            // Used in the async start messages through string.Format; for example, a title of
            // "Order" gives "Creating new Order...".
            ServiceEntityMessageTitle = serviceEntityMessageTitle;
        }
        // service methods
        // create
        public T Create(T contentObject)
        {
            // Exceptions from the channel, including communication failures, reach the caller.
            // When Create runs through CreateAsync, they come out of EndInvoke in CreateCallback
            // and are turned into an error report there.
            try
            {
                return WCFService.Create(contentObject);
            }
            catch(Exception exc)
            {
                throw exc;
            }
        }

        // read
        public T Read(object id)
        {
            try
            {
                // ReadAsync reaches this through CRUDObjectDelegate. That delegate's object return
                // type accepts a method returning T because T is constrained to a reference type.
                return WCFService.Read(id);
            }
            catch(Exception exc)
            {
                throw exc;
            }
        }

        // update
        public T Update(T contentObject)
        {
            try
            {
                return WCFService.Update(contentObject);
            }
            catch (Exception exc)
            {
                throw exc;
            }

        }
        // delete
        public T Delete(T contentObject)
        {
            try
            {
                return WCFService.Delete(contentObject);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        // list
        public List<T> List(SearchInput searchInput)
        {
            try
            {
                return WCFService.List(searchInput);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        // method

        public object Method(string target)
        {
            try
            {
                // Returns whatever object the service produces for the target name. MethodAsync
                // runs this method on a worker thread.
                return WCFService.Method(target);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        // method object
        public object MethodObject(object contentObject, string target)
        {
            try
            {
                return WCFService.MethodObject(contentObject, target);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }


        // ASYNCHRONOUS

        // create
        public void CreateAsync(T contentObject)
        {
            // The start message is reported before the call begins, so listeners see it even if
            // the call later fails.
            this.ReportMessage(new ActionMessage() { Message = string.Format("Creating new {0}...", ServiceEntityMessageTitle), MethodType = MethodType.CreateAsync });
            CRUDContentDelegate crudDelegate = new CRUDContentDelegate(this.Create);
            // Returns at once; Create runs on a thread-pool thread. The delegate itself is passed
            // as async state because the callback needs that same instance to call EndInvoke.
            crudDelegate.BeginInvoke(contentObject, new AsyncCallback(this.CreateCallback), crudDelegate);
        }

        /// <summary>
        /// Runs on the worker thread once Create finishes, so every report below is raised on that
        /// thread.
        /// </summary>
        public void CreateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate crudDelegate = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                // EndInvoke returns Create's result, or rethrows the exception Create threw, which
                // the catch below handles.
                T resultObject = crudDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Created successfully.", MethodType = MethodType.CreateCallBack });
                // The event args carry CreateAsync while the log message uses CreateCallBack;
                // listeners tell operations apart by the args' MethodType.
                this.ReportContentObject(resultObject, new MethodEventArgs() { MethodType = MethodType.CreateAsync });
            }
            catch (Exception exc)
            {
                // Failure is reported through the same event as success, with a null object,
                // Exception set and the exception's message.
                this.ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.CreateAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }


        // read
        public void ReadAsync(object id)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Reading existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.ReadAsync });
            CRUDObjectDelegate crudDelegate = new CRUDObjectDelegate(this.Read);
            // The id travels as the first BeginInvoke argument, and the delegate travels as state
            // for ReadCallback.
            crudDelegate.BeginInvoke(id, new AsyncCallback(this.ReadCallback), crudDelegate);
        }
        public void ReadCallback(IAsyncResult iResult)
        {
            CRUDObjectDelegate crudDelegate = (CRUDObjectDelegate)iResult.AsyncState;
            try
            {
                object resultObject = crudDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Read successfully.", MethodType = MethodType.ReadCallBack });
                // The delegate returns object, so the result is cast back to T; a null result
                // passes through the cast unchanged.
                this.ReportContentObject((T)resultObject, new MethodEventArgs() { MethodType = MethodType.ReadAsync });
            }
            catch (Exception exc)
            {
                this.ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.ReadAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }


        // update
        public void UpdateAsync(T contentObject)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Updating existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.UpdateAsync });
            CRUDContentDelegate crudDelegate = new CRUDContentDelegate(this.Update);
            // Uses the same CRUDContentDelegate shape as create, because Update also takes and
            // returns T.
            crudDelegate.BeginInvoke(contentObject, new AsyncCallback(this.UpdateCallback), crudDelegate);
        }
        public void UpdateCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate crudDelegate = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                T resultObject = crudDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Updated successfully.", MethodType = MethodType.UpdateCallBack });
                this.ReportContentObject(resultObject, new MethodEventArgs() { MethodType = MethodType.UpdateAsync });
            }
            catch (Exception exc)
            {
                this.ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.UpdateAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }

        // delete
        public void DeleteAsync(T contentObject)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Deleting existing {0}...", ServiceEntityMessageTitle), MethodType = MethodType.DeleteAsync });
            CRUDContentDelegate crudDelegate = new CRUDContentDelegate(this.Delete);
            // Delete returns T, so the deleted object as the service gives it back is what
            // DeleteCallback reports.
            crudDelegate.BeginInvoke(contentObject, new AsyncCallback(this.DeleteCallback), crudDelegate);
        }
        public void DeleteCallback(IAsyncResult iResult)
        {
            CRUDContentDelegate crudDelegate = (CRUDContentDelegate)iResult.AsyncState;
            try
            {
                T resultObject = crudDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Deleted successfully.", MethodType = MethodType.DeleteCallBack });
                this.ReportContentObject(resultObject, new MethodEventArgs() { MethodType = MethodType.DeleteAsync });
            }
            catch (Exception exc)
            {
                this.ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.DeleteAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }

        // list
        public void ListAsync(SearchInput queryObject)
        {
            this.ReportMessage(new ActionMessage() { Message = "Listing ...", MethodType = MethodType.ListAsync });
            CRUDListDelegate crudDelegate = new CRUDListDelegate(this.List);
            // The search input is passed unchanged to List on the worker thread.
            crudDelegate.BeginInvoke(queryObject, new AsyncCallback(this.ListCallback), crudDelegate);
        }

        public void ListCallback(IAsyncResult iResult)
        {
            CRUDListDelegate crudDelegate = (CRUDListDelegate)iResult.AsyncState;
            try
            {
                List<T> resultListObjects = crudDelegate.EndInvoke(iResult);
                MethodEventArgs methodEventArgs = new MethodEventArgs { MethodType = MethodType.ListAsync };
                this.ReportMessage(new ActionMessage() { Message = "Listed successfully.", MethodType = MethodType.ListCallBack });
                // The list is passed on exactly as the service returned it, so listeners see an
                // empty result as an empty list.
                this.ReportContentObjectList(resultListObjects, methodEventArgs);
            }
            catch (Exception exc)
            {
                // A null list together with Exception set marks a failed listing.
                this.ReportContentObjectList(null, new MethodEventArgs { MethodType = MethodType.ListAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }

        // method .. using CRUDMethodDelegate
        public void MethodAsync(string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing {0} ...", ServiceEntityMessageTitle), MethodType = MethodType.MethodAsync });
            CRUDMethodDelegate methodDelegate = new CRUDMethodDelegate(this.Method);
            // The callback sees only the async state, so the target is bundled here with the
            // delegate in order to be reported back with the result.
            MethodStateObject stateObject = new MethodStateObject()
            {
                 DelegateObject = methodDelegate,
                 MethodInput = new MethodInput() { Target = target }
            };
            // BeginInvoke passes the target to Method and hands stateObject to MethodCallback.
            methodDelegate.BeginInvoke(target, new AsyncCallback(this.MethodCallback), stateObject);
        }

        // method callback
        public void MethodCallback(IAsyncResult iResult)
        {
            // The cast relies on MethodAsync having passed a MethodStateObject as the state.
            MethodStateObject stateObject = (MethodStateObject)iResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodDelegate methodDelegate = (CRUDMethodDelegate)stateObject.DelegateObject;
                object resultObject = methodDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodCallBack });
                // The success args carry MethodInput with the original target. CRUDView uses that
                // target to match ResponseTypes entries, and MethodAsync is one of the method
                // types it accepts.
                this.ReportObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                // These failure args carry no MethodInput; CRUDView checks Exception first and
                // never reads it for failures.
                this.ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }

        // method object .. using CRUDMethodObjectDelegate
        public void MethodObjectAsync(object contentObject, string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing {0} ...", ServiceEntityMessageTitle), MethodType = MethodType.MethodObjectAsync });
            CRUDMethodObjectDelegate methodDelegate = new CRUDMethodObjectDelegate(this.MethodObject);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            // Both the content object and the target go to MethodObject; only the target is kept
            // in the state object for the report.
            methodDelegate.BeginInvoke(contentObject, target, new AsyncCallback(this.MethodObjectCallback), stateObject);
        }

        // method callback
        public void MethodObjectCallback(IAsyncResult iResult)
        {
            MethodStateObject stateObject = (MethodStateObject)iResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodObjectDelegate methodDelegate = (CRUDMethodObjectDelegate)stateObject.DelegateObject;
                object resultObject = methodDelegate.EndInvoke(iResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodObjectCallBack });
                // The result is untyped, so it goes through ReportObject rather than the typed
                // ReportContentObject.
                this.ReportObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                this.ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodObjectAsync, Exception = true, ExceptionMessage = exc.Message});
            }
        }

        // method content .. using CRUDMethodContentDelegate
        public void MethodContentAsync(T contentObject, string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", ServiceEntityMessageTitle), MethodType = MethodType.MethodContentAsync });
            // Binds to MethodContent, which, unlike the CRUD methods, has no try block; exceptions
            // still come out of EndInvoke in the callback.
            CRUDMethodContentDelegate methodDelegate = new CRUDMethodContentDelegate(this.MethodContent);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            methodDelegate.BeginInvoke(contentObject, target, new AsyncCallback(this.MethodContentCallback), stateObject);
        }

        // method content callback
        public void MethodContentCallback(IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodContentDelegate methodDelegate = (CRUDMethodContentDelegate)stateObject.DelegateObject;
                T resultObject = methodDelegate.EndInvoke(asyncResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodContentCallBack });
                // The typed result is reported together with the target, so a listener can tell
                // which content method produced it.
                this.ReportContentObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodContentAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                this.ReportContentObject( null, new MethodEventArgs { MethodType = MethodType.MethodContentAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }

        // method content list .. using CRUDMethodContentListDelegate
        public void MethodContentListAsync(List<T> contentObjects, string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", ServiceEntityMessageTitle), MethodType = MethodType.MethodContentListAsync });
            // Sends the whole list in one service call rather than one call per item.
            CRUDMethodContentListDelegate methodDelegate = new CRUDMethodContentListDelegate(this.MethodContentList);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            methodDelegate.BeginInvoke(contentObjects, target, new AsyncCallback(this.MethodContentListCallback), stateObject);
        }

        // method callback
        public void MethodContentListCallback(IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodContentListDelegate methodDelegate = (CRUDMethodContentListDelegate)stateObject.DelegateObject;
                List<T> resultObject = methodDelegate.EndInvoke(asyncResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodContentListCallBack });
                this.ReportContentObjectList(resultObject, new MethodEventArgs { MethodType = MethodType.MethodContentListAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                // Unlike MethodCallback, this failure report keeps MethodInput, so listeners still
                // know which target failed.
                this.ReportContentObjectList(null, new MethodEventArgs { MethodType = MethodType.MethodContentListAsync, Exception = true, ExceptionMessage = exc.Message, MethodInput = stateObject.MethodInput });
            }
        }



        // method search .. using CRUDMethodSearchDelegate
        public void MethodSearchAsync(SearchInput searchInputObject, string target)
        { 
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchAsync });
            // A search that returns a single T is reported through the typed object event, not the
            // list event.
            CRUDMethodSearchDelegate methodDelegate = new CRUDMethodSearchDelegate(this.MethodSearch);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            methodDelegate.BeginInvoke(searchInputObject, target, new AsyncCallback(this.MethodSearchCallback), stateObject);
        }

        // method callback
        public void MethodSearchCallback(IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodSearchDelegate methodDelegate = (CRUDMethodSearchDelegate)stateObject.DelegateObject;
                T resultObject = methodDelegate.EndInvoke(asyncResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchCallBack });
                this.ReportContentObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodSearchAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                // This failure report carries no MethodInput, so listeners can see that it failed
                // but not which target it was for.
                this.ReportContentObject(null, new MethodEventArgs { MethodType = MethodType.MethodSearchAsync, Exception = true, ExceptionMessage = exc.Message });
            }
        }


        // method search list .. using CRUDMethodSearchListDelegate
        public void MethodSearchListAsync(SearchInput searchInputObject, string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchListAsync });
            // Same pattern as the single search, but the callback reports through
            // ReportContentObjectList.
            CRUDMethodSearchListDelegate methodDelegate = new CRUDMethodSearchListDelegate(this.MethodSearchList);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            methodDelegate.BeginInvoke(searchInputObject, target, new AsyncCallback(this.MethodSearchListCallback), stateObject);          
        }

        // method callback
        public void MethodSearchListCallback(IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;  //MethodStateObject
            try
            {
                CRUDMethodSearchListDelegate methodDelegate = (CRUDMethodSearchListDelegate)stateObject.DelegateObject;
                List<T> resultObject = methodDelegate.EndInvoke(asyncResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchListCallBack });
                this.ReportContentObjectList(resultObject, new MethodEventArgs { MethodType = MethodType.MethodSearchListAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                // The failure keeps MethodInput, as in the content-list callback.
                this.ReportContentObjectList(null, new MethodEventArgs { MethodType = MethodType.MethodSearchListAsync, Exception = true, ExceptionMessage = exc.Message, MethodInput = stateObject.MethodInput });
            }
        }

        /// <summary>
        /// Runs MethodSearchObject on a worker thread; its untyped result is reported through
        /// ReportObject.
        /// </summary>
        public void MethodSearchObjectAsync(SearchInput searchInputObject, string target)
        {
            this.ReportMessage(new ActionMessage() { Message = string.Format("Processing content {0}...", ServiceEntityMessageTitle), MethodType = MethodType.MethodSearchObjectAsync });
            CRUDMethodSearchObjectDelegate methodDelegate = new CRUDMethodSearchObjectDelegate(this.MethodSearchObject);
            MethodStateObject stateObject = new MethodStateObject()
            {
                DelegateObject = methodDelegate,
                MethodInput = new MethodInput() { Target = target }
            };
            methodDelegate.BeginInvoke(searchInputObject, target, new AsyncCallback(this.MethodSearchObjectCallback), stateObject);
        }

        public void MethodSearchObjectCallback(IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                CRUDMethodSearchObjectDelegate methodDelegate = (CRUDMethodSearchObjectDelegate)stateObject.DelegateObject;
                object resultObject = methodDelegate.EndInvoke(asyncResult);
                this.ReportMessage(new ActionMessage() { Message = "Completed successfully.", MethodType = MethodType.MethodSearchObjectCallBack });
                // Success args carry MethodSearchObjectAsync and the original target.
                this.ReportObject(resultObject, new MethodEventArgs { MethodType = MethodType.MethodSearchObjectAsync, MethodInput = stateObject.MethodInput });
            }
            catch (Exception exc)
            {
                // The failure also keeps MethodInput, so the failed target stays known.
                this.ReportObject(null, new MethodEventArgs { MethodType = MethodType.MethodSearchObjectAsync, Exception = true, ExceptionMessage = exc.Message, MethodInput = stateObject.MethodInput });
            }
        }

        /// <summary>
        /// WCF Methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public T MethodContent(T contentObject, string target)
        {
            // Pass-throughs to the channel without a try block; exceptions go straight to the
            // caller, or to EndInvoke when these methods run through the async wrappers above.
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
        public object MethodSearchObject(SearchInput searchInputObject, string target)
        {
            return WCFService.MethodSearchObject(searchInputObject, target);
        }

    
    }
}
