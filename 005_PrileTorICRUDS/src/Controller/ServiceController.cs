/*
 * Adapts the CRUD operations to a remote service client. The constructors fix an address,
 * protocol, security flag and call mode. GetServiceClient then lazily builds one cached
 * ServiceClient, either from a supplied channel factory or from GetBinding and the endpoint
 * address made from those fields. Each CRUD override reports an ActionMessage and takes one of
 * three paths: Begin/End with a private callback when Asynchronous is set, the client's Async
 * methods when AsynchronousInvocation is set, or a blocking call whose result is returned. The two
 * deferred paths return null at once, and their results come back through the callbacks or through
 * the client events wired when the client is created.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Text;

namespace PrileTor.ICRUDS.Controller
{
    public class ServiceController<T> : CRUDController<T> where T : class
    {
        /// <summary>
        /// These are defaults for fields that a constructor does not set. Only the protocol-taking
        /// constructors and the factory constructors replace m_Protocol, so the address-only
        /// constructors always use net.tcp.
        /// </summary>
        private string m_Protocol = "net.tcp";
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "8080";
        private string m_ServiceUri = "service1";
        private string m_ServiceTitle = string.Empty;
        /// <summary>
        /// GetBinding reads this to choose transport security. The factory constructors leave it
        /// false, and that has no effect there, because GetServiceClient builds the client from the
        /// supplied factory's own binding.
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Every CRUD method tests Asynchronous before AsynchronousInvocation. Each constructor
        /// clears Asynchronous when AsynchronousInvocation is true, so the two flags are never both
        /// set.
        /// </summary>
        private bool m_Asynchronous = true;
        private bool m_AsynchronousInvocation = false;
        /// <summary>
        /// Each of these two factories is set only by its own constructor, so at most one of them
        /// is non-null. GetServiceClient checks m_ChannelFactory first.
        /// </summary>
        private ChannelFactory<IService<T>> m_ChannelFactory = null;
        private ChannelFactory<IServiceAsync<T>> m_AsyncChannelFactory = null;
        /// <summary>
        /// This client is created once and reused by every call and callback, so the End call
        /// inside a callback goes to the same client that began the operation.
        /// </summary>
        private ServiceClient<T> m_ServiceClient = null;
        /// <summary>
        /// Cache for GetEndpointAddress, filled from ServiceAddress on first use.
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;
        /// <summary>
        /// Guards only the creation of m_ServiceClient in GetServiceClient.
        /// </summary>
        private object m_ServiceClientInstantiationLock = new object();

        #region "Constructors"

        /// <summary>
        /// Leaves m_Protocol as net.tcp, m_Asynchronous as true and m_AsynchronousInvocation as
        /// false. The other address constructors chain here and then overwrite the mode fields.
        /// </summary>
        public ServiceController(
            string ipAddress,
            string port,
            string serviceUri,
            string serviceTitle,
            bool secured
            )
        {
            this.m_IPAddress = ipAddress;
            this.m_Port = port;
            this.m_ServiceUri = serviceUri;
            this.m_Secured = secured;
            this.m_ServiceTitle = serviceTitle;
        }

        public ServiceController(
            string ipAddress,
            string port,
            string serviceUri,
            string serviceTitle,
            bool secured,
            bool asynchronous
            ) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_Asynchronous = asynchronous;

            // Throws after the fields are assigned, so no instance is returned. Passing
            // asynchronous as false to this constructor always throws.
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Constructor using the channelFactory
        /// </summary>
        public ServiceController(
            ChannelFactory<IServiceAsync<T>> channelFactory,
            string serviceTitle,
            bool asynchronous
            )
        {
            this.m_AsyncChannelFactory = channelFactory;
            this.m_ServiceTitle = serviceTitle;
            this.m_Asynchronous = asynchronous;
            this.m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            this.m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            this.m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            this.m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;

            // Checked after the fields are copied, so only asynchronous true yields an instance.
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        public ServiceController(
            string ipAddress,
            string port,
            string serviceUri,
            string serviceTitle,
            bool secured,
            bool asynchronous,
            bool asynchronousInvocation
            ) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_AsynchronousInvocation = asynchronousInvocation;

            // When AsynchronousInvocation is true it takes over the deferred path. Asynchronous is
            // forced false so the CRUD methods skip the Begin/End branch, and the asynchronous
            // argument is ignored. Only when asynchronousInvocation is false must asynchronous be
            // true; otherwise the constructor throws.
            if (asynchronousInvocation)
            {
                this.m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;

                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        /// <summary>
        /// Synchronous or asynchronous constructor using channelfactory
        /// </summary>
        public ServiceController(
            ChannelFactory<IService<T>> channelFactory,
            string serviceTitle,
            bool asynchronous,
            bool asynchronousInvocation
            )
        {
            this.m_ChannelFactory = channelFactory;
            this.m_ServiceTitle = serviceTitle;
            this.m_AsynchronousInvocation = asynchronousInvocation;
            this.m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            this.m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            this.m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            this.m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;

            // Same mode rule as the address constructor: asynchronousInvocation true forces
            // Asynchronous off and ignores asynchronous, while false requires asynchronous to be
            // true or the constructor throws.
            if (asynchronousInvocation)
            {
                this.m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;

                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        public ServiceController(
            string protocol,
            string ipAddress,
            string port,
            string serviceUri,
            string serviceTitle,
            bool secured,
            bool asynchronous
            ) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // The chained constructor has already stored the address. This only replaces the
            // default net.tcp protocol and sets the mode.
            this.m_Protocol = protocol;
            this.m_Asynchronous = asynchronous;

            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        public ServiceController(
            string protocol,
            string ipAddress,
            string port,
            string serviceUri,
            string serviceTitle,
            bool secured,
            bool asynchronous,
            bool asynchronousInvocation
            ) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_Protocol = protocol;
            this.m_AsynchronousInvocation = asynchronousInvocation;

            // Same mode rule as the other constructors taking asynchronousInvocation.
            if (asynchronousInvocation)
            {
                this.m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;

                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        #endregion

        #region "Properties"

        private string BaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}", this.m_Protocol, this.m_IPAddress, this.m_Port);
            }
        }

        private string ServiceAddress
        {
            get
            {
                string useServiceUri = this.m_ServiceUri.Replace("//", "/");
                useServiceUri = useServiceUri.StartsWith("/") ? useServiceUri.Remove(0, 1) : useServiceUri;

                return string.Format("{0}://{1}:{2}/{3}", this.m_Protocol, this.m_IPAddress, this.m_Port, useServiceUri);
            }
        }

        public string Protocol
        {
            get
            {
                return m_Protocol;
            }
        }

        public string IPAddress
        {
            get
            {
                return m_IPAddress;
            }
        }

        public string Port
        {
            get
            {
                return m_Port;
            }
        }

        public string ServiceUri
        {
            get
            {
                return m_ServiceUri;
            }
        }

        /// <summary>
        /// This is the only settable field. A new title set after GetServiceClient has run does not
        /// reach the client already built with the old one.
        /// </summary>
        public string ServiceTitle
        {
            get
            {
                return m_ServiceTitle;
            }

            set
            {
                m_ServiceTitle = value;
            }
        }

        public bool Secured
        {
            get
            {
                return m_Secured;
            }
        }

        public bool Asynchronous
        {
            get
            {
                return m_Asynchronous;
            }
        }

        public bool AsynchronousInvocation
        {
            get
            {
                return m_AsynchronousInvocation;
            }
        }

        /// <summary>
        /// Built once and then cached. The address fields have no setters, so the cached value
        /// stays equal to ServiceAddress. Only the address-based path of GetServiceClient uses it.
        /// </summary>
        private EndpointAddress GetEndpointAddress
        {
            get
            {
                if (this.m_EndpointAddress == null)
                {
                    this.m_EndpointAddress = new EndpointAddress(this.ServiceAddress);
                }

                return this.m_EndpointAddress;
            }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Chooses by an exact, case-sensitive match on m_Protocol and then by Secured, not by the
        /// scheme alone. So https with Secured false gets a plain BasicHttpBinding, and HTTP in
        /// capitals falls through to the last branch.
        /// </summary>
        public virtual Binding GetBinding()
        {
            if (m_Protocol.Equals("net.tcp"))
            {
                if (this.Secured)
                {
                    // Streamed transfer with an int.MaxValue receive limit lets large bodies pass
                    // without buffering the whole message. The same settings are repeated in the
                    // other configured branches.
                    return new NetTcpBinding(SecurityMode.Transport)
                    {
                        Namespace = "http://www.crud-service.example/cruds/",
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };
                }
                else
                {
                    return new NetTcpBinding(SecurityMode.None)
                    {
                        Namespace = "http://www.crud-service.example/cruds/",
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };
                }
            }
            else if (m_Protocol.Equals("http") || m_Protocol.Equals("https"))
            {
                if (this.Secured)
                {
                    BasicHttpsBinding basicHttpsBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport)
                    {
                        Namespace = "http://www.crud-service.example/cruds/",
                        TextEncoding = Encoding.UTF8,
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };

                    // Encrypts over HTTPS without asking the client for any credential.
                    basicHttpsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    return basicHttpsBinding;
                }
                else
                {
                    return new BasicHttpBinding(BasicHttpSecurityMode.None)
                    {
                        Namespace = "http://www.crud-service.example/cruds/",
                        TextEncoding = Encoding.UTF8,
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };
                }
            }
            else
            {
                // Any other protocol string gets an unsecured NetTcpBinding with library defaults
                // for namespace, transfer mode and size limit, whatever Secured says.
                return new NetTcpBinding(SecurityMode.None);
            }
        }

        /// <summary>
        /// The lock makes concurrent first calls create a single client, and later calls take the
        /// lock only to return the cached one. The method is virtual, and an override replaces this
        /// whole body, including the event wiring below.
        /// </summary>
        public virtual ServiceClient<T> GetServiceClient()
        {
            lock(m_ServiceClientInstantiationLock)
            { 
                if (this.m_ServiceClient == null)
                {
                    // A factory passed to a constructor wins over the address fields; with
                    // Asynchronous, an IService factory's endpoint serves the Begin/End client.
                    if (this.m_ChannelFactory != null)
                    {
                        // Only Binding and Address are carried into the new IServiceAsync factory.
                        // Other endpoint settings on the supplied factory, such as behaviors, do
                        // not reach it.
                        this.m_ServiceClient = this.Asynchronous
                            ? new ServiceClient<T>(new ChannelFactory<IServiceAsync<T>>(this.m_ChannelFactory.Endpoint.Binding, this.m_ChannelFactory.Endpoint.Address), this.ServiceTitle)
                            : new ServiceClient<T>(this.m_ChannelFactory, this.ServiceTitle);
                    }
                    else
                    if (this.m_AsyncChannelFactory != null)
                    {
                        this.m_ServiceClient = new ServiceClient<T>(this.m_AsyncChannelFactory, this.ServiceTitle);
                    }
                    else
                    {
                        // No factory was supplied, so the binding comes from GetBinding and the
                        // address from the cached endpoint address, with the contract chosen by
                        // Asynchronous.
                        if (this.Asynchronous)
                        {
                            ChannelFactory<IServiceAsync<T>> asyncChannelFactory = new ChannelFactory<IServiceAsync<T>>(GetBinding(), this.GetEndpointAddress);
                            this.m_ServiceClient = new ServiceClient<T>(asyncChannelFactory, this.ServiceTitle);
                        }
                        else
                        {
                            ChannelFactory<IService<T>> channelFactory = new ChannelFactory<IService<T>>(GetBinding(), this.GetEndpointAddress);
                            this.m_ServiceClient = new ServiceClient<T>(channelFactory, this.ServiceTitle);
                        }
                    }

                    // Subscribed inside the null check, so each handler is attached once, to the
                    // single client. The handlers forward to the base class's Report methods.
                    this.m_ServiceClient.OnMessage += M_ServiceClient_OnMessage;
                    this.m_ServiceClient.OnObject += M_ServiceClient_OnObject;
                    this.m_ServiceClient.OnContentObject += M_ServiceClient_OnContentObject;
                    this.m_ServiceClient.OnContentObjectList += M_ServiceClient_OnContentObjectList;
                }

                return this.m_ServiceClient;
            }
        }

        private void M_ServiceClient_OnMessage(object parameter)
        {
            // Casts without a type check, so a parameter that is not an ActionMessage throws
            // InvalidCastException here.
            this.ReportMessage((ActionMessage)parameter);
        }

        private void M_ServiceClient_OnObject(
            object contentObject,
            MethodEventArgs eventArgs
            )
        {
            this.ReportObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObject(
            T contentObject,
            MethodEventArgs eventArgs
            )
        {
            this.ReportContentObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObjectList(
            List<T> contentObjectList,
            MethodEventArgs eventArgs
            )
        {
            this.ReportContentObjectList(contentObjectList, eventArgs);
        }

        /// <summary>
        /// Reports the mode message first. Then it either starts BeginCreate and returns null,
        /// calls CreateAsync and returns null, or returns the blocking result. On the two deferred
        /// paths, a null return does not mean failure.
        /// </summary>
        public override T Create(T contentObject)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginCreate, Message = "ServiceController asynchronously creating content object." });
                // No state object is passed, because CreateCallback needs nothing beyond the
                // IAsyncResult.
                this.GetServiceClient().BeginCreate(contentObject, CreateCallback, null);
                return null;
            }
            else
                if (this.AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.CreateAsync, Message = "ServiceController asynchronously creating content object using local delegates."});

                this.GetServiceClient().CreateAsync(contentObject);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = "ServiceController creating content object." });

                return this.GetServiceClient().Create(contentObject);
            }
        }

        /// <summary>
        /// Runs when the service call completes, possibly on another thread. It ends the call on
        /// the cached client and reports the created object tagged CreateCallBack.
        /// </summary>
        private void CreateCallback(IAsyncResult asyncResult)
        {
            try
            {
                T contentObject = this.GetServiceClient().EndCreate(asyncResult);

                this.ReportContentObject(contentObject, new MethodEventArgs 
                { 
                    MethodType = MethodType.CreateCallBack
                });
            }
            catch (Exception exception)
            {
                // Any failure, including a fault from EndCreate, is reported with a null object
                // and only the exception's message. The exception is not rethrown, so nothing
                // propagates to the thread running the callback.
                this.ReportExceptionObject(null, new MethodEventArgs 
                { 
                    MethodType = MethodType.CreateCallBack, 
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// id.ToString() builds the message before any service call on all three paths, so a null
        /// id throws NullReferenceException whatever the mode.
        /// </summary>
        public override T Read(object id)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginRead, Message = string.Format("ServiceController asynchronously reading {0} content object.", id.ToString()) });
                this.GetServiceClient().BeginRead(id, ReadCallback, null);
                return null;
            }
            else
                if (AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.ReadAsync, Message = string.Format("ServiceController asynchronously reading {0} content object using local delegates.", id.ToString()) });

                this.GetServiceClient().ReadAsync(id);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = string.Format("ServiceController reading {0} content object.", id.ToString()) });

                return this.GetServiceClient().Read(id);
            }
        }

        private void ReadCallback(
            IAsyncResult asyncResult
            )
        {
            try
            {
                // Ends the Begin/End read on the same cached client that started it.
                T contentObject = this.GetServiceClient().EndRead(asyncResult);

                this.ReportContentObject(contentObject, new MethodEventArgs 
                {
                    MethodType = MethodType.ReadCallBack
                });
            }
            catch (Exception exception)
            {
                // Same failure reporting as CreateCallback, tagged ReadCallBack.
                this.ReportExceptionObject(null, new MethodEventArgs 
                {
                    MethodType = MethodType.ReadCallBack, 
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// Same three-way dispatch as Create. UpdateCallback reports the object the service
        /// returns, not the one passed in here.
        /// </summary>
        public override T Update(T contentObject)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginUpdate, Message = "ServiceController asynchronously updating content object." });
                this.GetServiceClient().BeginUpdate(contentObject, UpdateCallback, null);
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.UpdateAsync, Message = "ServiceController asynchronously updating content object using local delegates." });

                this.GetServiceClient().UpdateAsync(contentObject);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = "ServiceController updating content object." });
                return this.GetServiceClient().Update(contentObject);
            }
        }

        private void UpdateCallback(IAsyncResult asyncResult)
        {
            try
            {
                // The object reported below is the service's response to the update.
                T contentObject = this.GetServiceClient().EndUpdate(asyncResult);

                this.ReportContentObject(contentObject, new MethodEventArgs 
                {
                    MethodType = MethodType.UpdateCallBack
                });
            }
            catch (Exception exception)
            {
                this.ReportExceptionObject(null, new MethodEventArgs 
                {
                    MethodType = MethodType.UpdateCallBack, 
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// Both deferred paths return null. DeleteCallback later reports whatever EndDelete
        /// returns, tagged DeleteCallBack.
        /// </summary>
        public override T Delete(T contentObject)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginDelete, Message = "ServiceController asynchronously deleting content object." });

                this.GetServiceClient().BeginDelete(contentObject, DeleteCallback, null);

                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.DeleteAsync, Message = "ServiceController asynchronously deleting content object using local delegates." });

                this.GetServiceClient().DeleteAsync(contentObject);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = "ServiceController deleting content object."});

                return this.GetServiceClient().Delete(contentObject);
            }
        }

        private void DeleteCallback(
            IAsyncResult asyncResult
            )
        {
            try
            {
                T contentObject = this.GetServiceClient().EndDelete(asyncResult);

                this.ReportContentObject(contentObject, new MethodEventArgs 
                {
                    MethodType = MethodType.DeleteCallBack
                });
            }
            catch (Exception exception)
            {
                // Failures carry only the message; the deleted object is not included.
                this.ReportExceptionObject(null, new MethodEventArgs 
                { 
                    MethodType = MethodType.DeleteCallBack, 
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        public override List<T> List(SearchInput searchInput)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginList, Message = "ServiceController asynchronously listing content objects." });

                // Unlike the single-object calls, this passes a MethodStateObject carrying the
                // SearchInput, so ListCallback can attach the query to the reported list or error.
                this.GetServiceClient().BeginList(searchInput, this.ListCallback, new MethodStateObject
                {
                    SearchInput = searchInput
                });

                return null;
            }
            else
            if (this.AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.ListAsync, Message = "ServiceController asynchronously listing content objects using local delegates." });

                this.GetServiceClient().ListAsync(searchInput);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = "ServiceController listing content objects." });

                return this.GetServiceClient().List(searchInput);
            }
        }

        private void ListCallback(
            IAsyncResult asyncResult
            )
        {
            // Cast before the try block. It relies on List always supplying a MethodStateObject;
            // any other AsyncState type would throw InvalidCastException outside the error
            // reporting.
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                List<T> contentObjectList = this.GetServiceClient().EndList(asyncResult);

                this.ReportContentObjectList(contentObjectList, new MethodEventArgs 
                { 
                    SearchInput = stateObject.SearchInput, 
                    MethodType = MethodType.ListCallBack
                });
            }
            catch (Exception exception)
            {
                // The SearchInput goes with the error too, so a listener can tell which query
                // failed.
                this.ReportExceptionObject(null, new MethodEventArgs
                {
                    SearchInput = stateObject.SearchInput,
                    MethodType = MethodType.ListCallBack, 
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// The deferred Begin path stores target in MethodInput so MethodCallback can report which
        /// target answered.
        /// </summary>
        public override object Method(string target)
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethod, Message = string.Format("ServiceController invoking method {0} asynchronously.", target) });

                this.GetServiceClient().BeginMethod(target, this.MethodCallback, new MethodStateObject 
                { 
                    MethodInput = new MethodInput { Target = target }
                });

                return null;
            }
            else
            if (this.AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.MethodAsync, Message = string.Format("ServiceController invoking method {0} asynchronously using local delegates.", target) });

                this.GetServiceClient().MethodAsync(target);

                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.Method, Message = string.Format("ServiceController invoking method {0}.", target) });

                return this.GetServiceClient().Method(target);
            }
        }

        private void MethodCallback(
            IAsyncResult asyncResult
            )
        {
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                // The response is untyped, so it goes to ReportObject rather than
                // ReportContentObject.
                object response = this.GetServiceClient().EndMethod(asyncResult);

                this.ReportObject(response, new MethodEventArgs 
                { 
                    MethodType = MethodType.MethodCallBack,
                    MethodInput = stateObject.MethodInput
                });
            }
            catch (Exception exception)
            {
                this.ReportExceptionObject(null, new MethodEventArgs 
                { 
                    MethodType = MethodType.MethodCallBack,
                    MethodInput = stateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// Like Method, but sends contentObject along with the target. The state object carries
        /// only the target, so the callback reports MethodInput without the content object.
        /// </summary>
        public override object MethodObject(
            object contentObject,
            string target
            )
        {
            if (this.Asynchronous)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodObject, Message = string.Format("ServiceController invoking content method {0} asynchronously.", target) });

                this.GetServiceClient().BeginMethodObject(contentObject, target, this.MethodObjectCallback, new MethodStateObject 
                {
                    MethodInput = new MethodInput { Target = target }
                });

                return null;
            }
            else
                if (this.AsynchronousInvocation)
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.MethodObjectAsync, Message = string.Format("ServiceController invoking content method {0} asynchronously using local delegates.", target) });

                this.GetServiceClient().MethodObjectAsync(contentObject, target);

                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage { MethodType = MethodType.MethodObject, Message = string.Format("ServiceController invoking content method {0}.", target) });

                return this.GetServiceClient().MethodObject(contentObject, target);
            }
        }

        private void MethodObjectCallback(
            IAsyncResult asyncResult
            )
        {
            // Set by MethodObject on the Begin path, so it always holds the target string.
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                object response = this.GetServiceClient().EndMethodObject(asyncResult);

                this.ReportObject(response, new MethodEventArgs 
                { 
                    MethodType = MethodType.MethodObjectCallBack,
                    MethodInput = stateObject.MethodInput
                });
            }
            catch (Exception exception)
            {
                // Failures keep the target in MethodInput so a listener can tell which call
                // failed.
                this.ReportExceptionObject(null, new MethodEventArgs 
                {
                    MethodType = MethodType.MethodObjectCallBack,
                    MethodInput = stateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        #endregion
    }
}
