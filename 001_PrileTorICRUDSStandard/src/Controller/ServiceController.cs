/*
 * Maps the generic create, read, update, delete, list and method calls of CRUDController onto a
 * WCF ServiceClient reached over net.tcp or basic HTTP. Constructors fix the address, security and
 * calling mode, either from separate host, port and path strings or from a supplied channel
 * factory whose endpoint URI fills the address fields. GetServiceClient builds one client under a
 * lock on first use and wires its events to the base class Report methods. Each CRUD method
 * reports an ActionMessage, then starts a Begin call, calls the client's Async method, or calls
 * the client directly, with Begin calls finishing in private callbacks that report the result or
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// Generic over the content type T, which must be a reference type so default(T) is null on the
    /// asynchronous paths; all network settings are fixed by the constructors and only ServiceTitle
    /// can be changed later.
    /// </summary>
    public class ServiceController<T> : CRUDController<T>
        where T : class
    {
        #region Network & Security

        /// <summary>
        /// Scheme used to build the address and to pick the binding in GetBinding; the factory
        /// constructors overwrite it with the endpoint URI's scheme.
        /// </summary>
        private string m_Protocol = "net.tcp";
        /// <summary>
        /// Read-only to callers; set only by the constructors that take a protocol string or a
        /// channel factory.
        /// </summary>
        public string Protocol
        {
            get { return m_Protocol; }
        }

        /// <summary>
        /// Host part of the service address, defaulting to the loopback address when a constructor
        /// does not replace it.
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        public string IPAddress
        {
            get { return m_IPAddress; }
        }

        /// <summary>
        /// Kept as a string because it is only formatted into the address; the factory constructors
        /// fill it from Uri.Port converted with ToString.
        /// </summary>
        private string m_Port = "8080";
        public string Port
        {
            get { return m_Port; }
        }

        /// <summary>
        /// Composes scheme, host and port without a service path.
        /// </summary>
        private string BaseAddress
        {
            get { return String.Format("{0}://{1}:{2}", m_Protocol, m_IPAddress, m_Port); }
        }

        /// <summary>
        /// Relative path of the service; may carry leading or doubled slashes, which ServiceAddress
        /// trims.
        /// </summary>
        private string m_ServiceUri = "service1";
        public string ServiceUri
        {
            get { return m_ServiceUri; }
        }

        /// <summary>
        /// Builds the full endpoint address used by GetEndpointAddress when no channel factory was
        /// supplied.
        /// </summary>
        private string ServiceAddress
        {
            get
            {
                // Collapses doubled slashes so a path like "a//b" becomes "a/b" before it is
                // joined to the port.
                string uri = m_ServiceUri.Replace("//", "/");
                uri = uri.StartsWith("/") ? uri.Remove(0, 1) : uri;
                return String.Format("{0}://{1}:{2}/{3}", m_Protocol, m_IPAddress, m_Port, uri);
            }
        }

        /// <summary>
        /// Passed to the ServiceClient when it is constructed, so it is read only when
        /// GetServiceClient first builds the client.
        /// </summary>
        string m_ServiceTitle = string.Empty;
        public string ServiceTitle
        {
            get { return m_ServiceTitle; }
            set { m_ServiceTitle = value; }
        }

        /// <summary>
        /// Selects transport security in GetBinding; the channel factory constructors leave it
        /// false, but their factories bring their own binding.
        /// </summary>
        private bool m_Secured = false;
        public bool Secured
        {
            get { return m_Secured; }
        }

        /// <summary>
        /// When true, CRUD methods use the Begin/End pattern and GetServiceClient builds an
        /// IServiceAsync channel factory; the constructors force it false whenever
        /// AsynchronousInvocation is requested.
        /// </summary>
        private bool m_Asynchronous = true;
        public bool Asynchronous
        {
            get { return m_Asynchronous; }
        }

        /// <summary>
        /// When true and Asynchronous is false, CRUD methods call the client's Async methods, whose
        /// results come back through the client events rather than the private callbacks.
        /// </summary>
        private bool m_AsynchronousInvocation = false;
        public bool AsynchronousInvocation
        {
            get { return m_AsynchronousInvocation; }
        }

        /// <summary>
        /// Set only by the constructor taking an IService channel factory; when present it takes
        /// priority over every other source in GetServiceClient.
        /// </summary>
        ChannelFactory<IService<T>> m_ChannelFactory = null;   

        /// <summary>
        /// Set only by the constructor taking an IServiceAsync channel factory, and used as given
        /// to build the client.
        /// </summary>
        ChannelFactory<IServiceAsync<T>> m_AsyncChannelFactory = null;

        /// <summary>
        /// Creates the EndpointAddress from ServiceAddress on first access and returns the same
        /// instance afterwards.
        /// </summary>
        EndpointAddress GetEndpointAddress
        {
            get
            {
                // Address fields are fixed after construction, so caching the first result cannot
                // go stale.
                if (m_EndpointAddress == null)
                {
                    m_EndpointAddress = new EndpointAddress(ServiceAddress);
                }
                return m_EndpointAddress;
            }
        }

        /// <summary>
        /// Backing cache for GetEndpointAddress; stays null until a client is built from the
        /// address fields.
        /// </summary>
        EndpointAddress m_EndpointAddress = null;

        #endregion Network & Security

        #region Service Client

        // Service Client and related members
        ServiceClient<T> m_ServiceClient = null;

        // ServiceClient instantiation lock
        private object m_ServiceClientInstantiationLock = new Object();

        /// <summary>
        /// Chooses a binding from the protocol string and Secured; virtual so a subclass can supply
        /// its own. Only used when no channel factory was given to a constructor.
        /// </summary>
        public virtual Binding GetBinding()
        {
            // Protocol matching is exact and case-sensitive, so "NET.TCP" falls through to the
            // default binding at the end.
            if (m_Protocol.Equals("net.tcp"))
            {
                // Both tcp branches share namespace, streaming and message-size settings and
                // differ only in SecurityMode.
                if (Secured)
                {
                    NetTcpBinding tcpBinding = new NetTcpBinding(System.ServiceModel.SecurityMode.Transport);
                    tcpBinding.Namespace = "http://www.services.example/cruds/";
                    // Streamed transfer lets large content pass without buffering the whole
                    // message.
                    tcpBinding.TransferMode = TransferMode.Streamed;
                    // Raises the received message limit to the largest Int32 value so large lists
                    // or objects are not rejected by the binding's default size limit.
                    tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                    return tcpBinding;
                }
                else
                {
                    NetTcpBinding tcpBinding = new NetTcpBinding(System.ServiceModel.SecurityMode.None);
                    tcpBinding.Namespace = "http://www.services.example/cruds/";
                    tcpBinding.TransferMode = TransferMode.Streamed;
                    tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                    return tcpBinding;
                }
            }
            else if (m_Protocol.Equals("http") ||
                     m_Protocol.Equals("https"))
            {
                // "http" and "https" take the same path; which binding class is used depends only
                // on Secured, so "https" with Secured false still gets a BasicHttpBinding without
                // security.
                if (Secured)
                {
                    // HTTPS transport security with no client credentials, so the server is
                    // authenticated by its certificate while the caller sends none.
                    BasicHttpsBinding httpBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
                    // Client credential type None means the transport layer does not ask the
                    // caller for a certificate or Windows identity.
                    httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;                   
                    httpBinding.Namespace = "http://www.services.example/cruds/";
                    httpBinding.TextEncoding = System.Text.Encoding.UTF8;
                    httpBinding.TransferMode = TransferMode.Streamed;
                    httpBinding.MaxReceivedMessageSize = Int32.MaxValue;                  

                    return httpBinding;
                }
                else
                {
                    // Plain HTTP without security, encoded as UTF-8 text and streamed like the
                    // other bindings.
                    BasicHttpBinding httpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    httpBinding.Namespace = "http://www.services.example/cruds/";
                    httpBinding.TextEncoding = System.Text.Encoding.UTF8;
                    httpBinding.TransferMode = TransferMode.Streamed;
                    httpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                    
                    return httpBinding;
                }
            }
            // Any other protocol value gets an unsecured NetTcpBinding with default namespace,
            // transfer mode and size limits.
            return new NetTcpBinding(System.ServiceModel.SecurityMode.None);
        }        

        /// <summary>
        /// Returns the single cached client, creating it on first call; the End callbacks call this
        /// again so each End call runs on the same client that started the matching Begin call.
        /// </summary>
        public virtual ServiceClient <T> GetServiceClient()
        {
            // The lock makes concurrent first calls, for example from a callback thread and the
            // caller's thread, build one client and subscribe the event handlers once.
            lock (m_ServiceClientInstantiationLock)
            {
                // Once set, the client is never replaced, so later configuration changes such as a
                // new ServiceTitle do not reach it.
                if (m_ServiceClient == null)
                {
                    // A supplied factory is used as given, its endpoint serving the Begin/End client
                    // when Asynchronous. The address fields derived from it are then only informational.
                    if (m_ChannelFactory != null)
                    {
                        m_ServiceClient = Asynchronous
                            ? new ServiceClient<T>(new ChannelFactory<IServiceAsync<T>>(m_ChannelFactory.Endpoint.Binding, m_ChannelFactory.Endpoint.Address), ServiceTitle)
                            : new ServiceClient<T>(m_ChannelFactory, ServiceTitle);
                    }
                    else if (m_AsyncChannelFactory != null)
                    {
                        // The supplied async factory is used whatever Asynchronous says; its
                        // constructor already rejects asynchronous false.
                        m_ServiceClient = new ServiceClient<T>(m_AsyncChannelFactory, ServiceTitle);
                    }
                    else
                    {
                        // Without a supplied factory, the binding comes from GetBinding and the
                        // address from the cached EndpointAddress, and the channel contract
                        // follows Asynchronous.
                        if (Asynchronous)
                        {
                            // The IServiceAsync contract gives the client the Begin/End operations
                            // used by the CRUD methods' first branch.
                            ChannelFactory<IServiceAsync<T>> factory = new ChannelFactory<IServiceAsync<T>>(GetBinding(), GetEndpointAddress);
                            m_ServiceClient = new ServiceClient<T>(factory, ServiceTitle);
                        }
                        else
                        {
                            ChannelFactory<IService<T>> factory = new ChannelFactory<IService<T>>(GetBinding(), GetEndpointAddress);
                            m_ServiceClient = new ServiceClient<T>(factory, ServiceTitle);
                        } 
                    }

                    // These subscriptions relay the client's events to the base class Report
                    // methods, which is how results from the Async methods reach listeners.
                    m_ServiceClient.OnMessage += new ObjectParamDelegate(M_ServiceClient_OnMessage);
                    m_ServiceClient.OnObject += new AbstractServiceClient<T>.ObjectDelegate(M_ServiceClient_OnObject);
                    m_ServiceClient.OnContentObject += new AbstractServiceClient<T>.ContentObjectDelegate(M_ServiceClient_OnContentObject);
                    m_ServiceClient.OnContentObjectList += new AbstractServiceClient<T>.ContentObjectListDelegate(M_ServiceClient_OnContentObjectList);
                }
                // Returned inside the lock so a caller never sees the field before its event
                // handlers are attached.
                return m_ServiceClient;
            }
        }               

        #endregion Service Client

        #region ServiceController Clients Constructors

        /// <summary>
        /// Base address constructor: keeps the default net.tcp protocol and leaves Asynchronous
        /// true and AsynchronousInvocation false; the other address constructors chain to it and
        /// then adjust the mode.
        /// </summary>
        public ServiceController(string ipAddress,
                                 string port,
                                 string serviceUri,
                                 string serviceTitle,
                                 bool secured)
        {
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            m_Secured = secured;
            m_ServiceTitle = serviceTitle;
        }

        /// <summary>
        /// Adds the calling mode; only asynchronous true is accepted.
        /// </summary>
        public ServiceController(string ipAddress,
                                 string port,
                                 string serviceUri,
                                 string serviceTitle,
                                 bool secured,
                                 bool asynchronous) :
            this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                // Thrown after the fields are assigned, so construction fails for any call with
                // asynchronous false.
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        public ServiceController(ChannelFactory<IServiceAsync<T>> channelFactory, string serviceTitle, bool asynchronous)
        {
            m_AsyncChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;           
            m_Asynchronous = asynchronous;
            // The factory is dereferenced here before any check, so a null factory fails at this
            // line.
            m_Protocol = m_AsyncChannelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = m_AsyncChannelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = m_AsyncChannelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = m_AsyncChannelFactory.Endpoint.Address.Uri.PathAndQuery;

            // The check comes after the fields are copied, so an asynchronous false call still
            // throws.
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Adds AsynchronousInvocation; when it is true the asynchronous flag is ignored and
        /// Begin/End calls are turned off so the Async methods are used instead.
        /// </summary>
        public ServiceController(string ipAddress,
                                 string port,
                                 string serviceUri,
                                 string serviceTitle,
                                 bool secured,
                                 bool asynchronous,
                                 bool asynchronousInvocation) :
            this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            m_AsynchronousInvocation = asynchronousInvocation;
            // AsynchronousInvocation wins over asynchronous: with it set, passing asynchronous
            // false is accepted and no exception is thrown.
            if (asynchronousInvocation)
            {
                m_Asynchronous = false;
            }
            else
            {
                m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        /// <summary>
        /// Takes a plain IService factory and copies its endpoint URI into the address fields like
        /// the async factory constructor; with AsynchronousInvocation false it requires
        /// asynchronous true, and GetServiceClient then rebuilds an IServiceAsync factory from this
        /// factory's binding and address.
        /// </summary>
        public ServiceController(ChannelFactory<IService<T>> channelFactory, string serviceTitle, bool asynchronous, bool asynchronousInvocation)
        {
            m_ChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;           
            m_AsynchronousInvocation = asynchronousInvocation;
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;

            // Same precedence as the address constructor: AsynchronousInvocation true sets
            // Asynchronous false, otherwise asynchronous must be true.
            if (asynchronousInvocation)
            {
                m_Asynchronous = false;
            }
            else
            {
                m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        /// <summary>
        /// Like the six-argument address constructor but also replaces the protocol, which
        /// GetBinding uses to pick tcp or HTTP.
        /// </summary>
        public ServiceController(string protocol,
                                 string ipAddress,
                                 string port,
                                 string serviceUri,
                                 string serviceTitle,
                                 bool secured,
                                 bool asynchronous) :
            this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // Assigned after the chained constructor so it overrides the net.tcp default.
            m_Protocol = protocol;
            m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Full address constructor combining an explicit protocol with the AsynchronousInvocation
        /// precedence rule.
        /// </summary>
        public ServiceController(string protocol,
                                 string ipAddress,
                                 string port,
                                 string serviceUri,
                                 string serviceTitle,
                                 bool secured,
                                 bool asynchronous,
                                 bool asynchronousInvocation) :
            this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            m_Protocol = protocol;
            m_AsynchronousInvocation = asynchronousInvocation;
            // With AsynchronousInvocation true, asynchronous is ignored and no exception is
            // thrown.
            if (asynchronousInvocation)
            {
                m_Asynchronous = false;
            }
            else
            {
                m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        #endregion ServiceController Clients Constructors

        #region CRUD CallBacks 

        /// <summary>
        /// Relays the client's ActionMessage.
        /// </summary>
        void M_ServiceClient_OnMessage(object parameter)
        {
            // The client raises this event with an object, so the cast requires it to be an
            // ActionMessage and fails otherwise.
            ReportMessage((ActionMessage)parameter);
        }

        /// <summary>
        /// Relays plain object results, such as those from Method and MethodObject, to the base
        /// class.
        /// </summary>
        void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            ReportObject(contentObject, eventArgs);
        }

        /// <summary>
        /// Relays single content results from the client's Async operations.
        /// </summary>
        void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            ReportContentObject(contentObject, eventArgs);
        }

        /// <summary>
        /// Relays list results from the client's Async list operation.
        /// </summary>
        void M_ServiceClient_OnContentObjectList(List<T> contentObjectList, MethodEventArgs eventArgs)
        {
            ReportContentObjectList(contentObjectList, eventArgs);
        }

        #endregion CRUD CallBacks

        #region CRUD Methods

        /// <summary>
        /// The Begin/End branch is checked first, so Asynchronous takes precedence over
        /// AsynchronousInvocation; both asynchronous branches return null at once and deliver the
        /// created object later.
        /// </summary>
        public override T Create(T contentObject)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginCreate,
                    Message = "ServiceController asynchronously creating content object."
                });
                // No state object is passed, since CreateCallback needs nothing beyond the
                // IAsyncResult.
                GetServiceClient().BeginCreate(contentObject, new AsyncCallback(CreateCallback), null);
                // The caller gets null here; the real result arrives through ReportContentObject
                // in CreateCallback.
                return default(T);
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.CreateAsync,
                    Message = "ServiceController asynchronously creating content object using local delegates."
                });
                // The outcome is reported through the client events wired in GetServiceClient.
                GetServiceClient().CreateAsync(contentObject);
                return default(T);
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.Create,
                    Message = "ServiceController creating content object."
                });
                // Only this branch returns the service's result directly.
                return GetServiceClient().Create(contentObject);
            }
        }

        /// <summary>
        /// Runs when BeginCreate completes; End must be called to obtain the result or the fault.
        /// </summary>
        private void CreateCallback(IAsyncResult asyncResult)
        {
            try
            {
                // EndCreate rethrows any service or transport error raised during the call, which
                // the catch below turns into a report.
                T t = GetServiceClient().EndCreate(asyncResult);
                ReportContentObject(t, new MethodEventArgs()
                {
                    MethodType = MethodType.CreateCallBack
                });
            }
            catch (Exception ex)
            {
                // Failures are reported with a null object, Exception set to true and only the
                // exception message, so no exception escapes the callback thread.
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.CreateCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Same three-way dispatch as Create; id must be non-null because it is formatted into
        /// every message with ToString before any service call.
        /// </summary>
        public override T Read(object id)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginRead,
                    Message = String.Format("ServiceController asynchronously reading {0} content object.", id.ToString())
                });
                // Completion is handled by ReadCallback, which reports the object read or the
                // failure.
                GetServiceClient().BeginRead(id, new AsyncCallback(ReadCallback), null);
                return default(T);
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.ReadAsync,
                    Message = String.Format("ServiceController asynchronously reading {0} content object using local delegates.", id.ToString()) 
                });
                GetServiceClient().ReadAsync(id);
                return default(T);
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.Read,
                    Message = String.Format("ServiceController reading {0} content object.", id.ToString())
                });
                return GetServiceClient().Read(id);
            }
        }

        /// <summary>
        /// Finishes BeginRead on the same cached client and reports the result or error with
        /// MethodType ReadCallBack.
        /// </summary>
        private void ReadCallback(IAsyncResult asyncResult)
        {
            try
            {
                T t = GetServiceClient().EndRead(asyncResult);
                ReportContentObject(t, new MethodEventArgs()
                {
                    MethodType = MethodType.ReadCallBack
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.ReadCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Same dispatch as Create, with UpdateCallback completing the Begin/End path.
        /// </summary>
        public override T Update(T contentObject)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginUpdate,
                    Message = "ServiceController asynchronously updating content object."
                });
                GetServiceClient().BeginUpdate(contentObject, new AsyncCallback(UpdateCallback), null);
                return default(T);
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.UpdateAsync,
                    Message = "ServiceController asynchronously updating content object using local delegates."
                });
                GetServiceClient().UpdateAsync(contentObject);
                return default(T);
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.Update,
                    Message = "ServiceController updating content object."
                });
                return GetServiceClient().Update(contentObject);
            }
        }

        private void UpdateCallback(IAsyncResult asyncResult)
        {
            try
            {
                // The content returned by EndUpdate is reported, so listeners get the updated
                // object rather than the one passed in.
                T t = GetServiceClient().EndUpdate(asyncResult);
                ReportContentObject(t, new MethodEventArgs()
                {
                    MethodType = MethodType.UpdateCallBack
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.UpdateCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Same dispatch as Create, with DeleteCallback completing the Begin/End path.
        /// </summary>
        public override T Delete(T contentObject)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginDelete,
                    Message = "ServiceController asynchronously deleting content object."
                });
                GetServiceClient().BeginDelete(contentObject, new AsyncCallback(DeleteCallback), null);
                return default(T);
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.DeleteAsync,
                    Message = "ServiceController asynchronously deleting content object using local delegates."
                });
                GetServiceClient().DeleteAsync(contentObject);
                return default(T);
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.Delete,
                    Message = "ServiceController deleting content object."
                });
                return GetServiceClient().Delete(contentObject);
            }
        }

        private void DeleteCallback(IAsyncResult asyncResult)
        {
            try
            {
                // Whatever the service returns from EndDelete is reported as the content object.
                T t = GetServiceClient().EndDelete(asyncResult);
                ReportContentObject(t, new MethodEventArgs()
                {
                    MethodType = MethodType.DeleteCallBack
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.DeleteCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Same dispatch as Create but returns null, not an empty list, on both asynchronous
        /// branches.
        /// </summary>
        public override List<T> List(SearchInput searchInput)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginList,
                    Message = "ServiceController asynchronously listing content objects."
                });
                // The search input travels as the async state so ListCallback can report which
                // search the results belong to.
                GetServiceClient().BeginList(searchInput, new AsyncCallback(ListCallback), new MethodStateObject()
                    {
                        SearchInput = searchInput
                    });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.ListAsync,
                    Message = "ServiceController asynchronously listing content objects using local delegates."
                });
                GetServiceClient().ListAsync(searchInput);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.List,
                    Message = "ServiceController listing content objects."
                });
                return GetServiceClient().List(searchInput);
            }
        }

        /// <summary>
        /// Completes BeginList and reports the list together with the original SearchInput, both on
        /// success and on failure.
        /// </summary>
        private void ListCallback(IAsyncResult asyncResult)
        {
            // Read before the try block; List always passes a MethodStateObject, so the cast holds
            // for calls started there.
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                List<T> list = GetServiceClient().EndList(asyncResult);
                ReportContentObjectList(list, new MethodEventArgs()
                {
                    SearchInput = methodStateObject.SearchInput,
                    MethodType = MethodType.ListCallBack
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    SearchInput = methodStateObject.SearchInput,
                    MethodType = MethodType.ListCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Invokes a named service method; the Begin/End branch records the target so
        /// MethodCallback can report it with the result.
        /// </summary>
        public override object Method(string target)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginMethod,
                    Message = String.Format("ServiceController invoking method {0} asynchronously.", target)
                });
                // The target is wrapped in a MethodInput inside the state object because
                // MethodEventArgs carries it in that form.
                GetServiceClient().BeginMethod(target, new AsyncCallback(MethodCallback), new MethodStateObject()
                    {
                        MethodInput = new MethodInput()
                        {
                            Target = target
                        }
                    });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.MethodAsync,
                    Message = String.Format("ServiceController invoking method {0} asynchronously using local delegates.", target)
                });
                GetServiceClient().MethodAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.Method,
                    Message = String.Format("ServiceController invoking method {0}.", target)
                });
                return GetServiceClient().Method(target);
            }
        }

        /// <summary>
        /// Completes BeginMethod and reports the returned object with the original target through
        /// ReportObject.
        /// </summary>
        private void MethodCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                object obj = GetServiceClient().EndMethod(asyncResult);
                ReportObject(obj, new MethodEventArgs()
                {
                    MethodType = MethodType.MethodCallBack,
                    MethodInput = methodStateObject.MethodInput
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.MethodCallBack,
                    MethodInput = methodStateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }


        /// <summary>
        /// Like Method but also sends a content object; the state object records only the target,
        /// not the content object.
        /// </summary>
        public override object MethodObject(object contentObject, string target)
        {
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginMethodObject,
                    Message = String.Format("ServiceController invoking content method {0} asynchronously.", target)
                });
                GetServiceClient().BeginMethodObject(contentObject, target, new AsyncCallback(MethodObjectCallback), new MethodStateObject()
                    {
                        MethodInput = new MethodInput()
                        {
                            Target = target
                        }
                    });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.MethodObjectAsync,
                    Message = String.Format("ServiceController invoking content method {0} asynchronously using local delegates.", target)
                });
                GetServiceClient().MethodObjectAsync(contentObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.MethodObject,
                    Message = String.Format("ServiceController invoking content method {0}.", target)
                });
                return GetServiceClient().MethodObject(contentObject, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodObject and reports the returned object or the error together with
        /// the original target.
        /// </summary>
        private void MethodObjectCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                object obj = GetServiceClient().EndMethodObject(asyncResult);
                ReportObject(obj, new MethodEventArgs()
                {
                    MethodType = MethodType.MethodObjectCallBack,
                    MethodInput = methodStateObject.MethodInput
                });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.MethodObjectCallBack,
                    MethodInput = methodStateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        #endregion CRUD Methods

 }
}
