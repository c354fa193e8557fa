/*
 * Forwards create, read, update, delete, list and method calls for content type T to a remote WCF
 * service and republishes what comes back through the base controller's Report methods. The
 * constructors fix the configuration, either from address pieces or from a caller-supplied
 * ChannelFactory whose endpoint URI is split back into those pieces. GetServiceClient builds a
 * single ServiceClient lazily under a lock and wires its events to the Report methods. Each
 * operation then picks one of three paths: a Begin/End call finished in a private callback, a
 * client-side async call, or a blocking call. Only the blocking path returns a value; the other
 * two return null.
 */
using PrileTor.ICRUDS.Standard.Controller.Logger;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// T is limited to reference types so that the asynchronous paths of every operation can return
    /// null in place of a result.
    /// </summary>
    public class EmptyServiceController<T> : EmptyCRUDController<T> where T : class
    {
        /// <summary>
        /// Default scheme. GetBinding compares it with ordinal, case-sensitive Equals against
        /// "net.tcp", "http" and "https", so "NET.TCP" would reach the fallback binding.
        /// </summary>
        private string m_Protocol = "net.tcp";
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "8080";
        private string m_ServiceUri = "service1";
        /// <summary>
        /// Passed to every ServiceClient created in GetServiceClient, so it must be set before the
        /// first call to that method.
        /// </summary>
        private string m_ServiceTitle = string.Empty;

        /// <summary>
        /// Read only by GetBinding. The two factory constructors never set it, so it stays false
        /// there, which has no effect because those paths do not build a binding.
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Tested first by every operation. When both flags are true the Begin/End path wins, which
        /// is why the constructors clear this flag whenever asynchronousInvocation is true.
        /// </summary>
        private bool m_Asynchronous = true;
        /// <summary>
        /// Selects the client-side async path, but only when Asynchronous is false.
        /// </summary>
        private bool m_AsynchronousInvocation = false;

        /// <summary>
        /// Caller-supplied synchronous-contract factory. GetServiceClient prefers it over the
        /// asynchronous one, and each factory constructor sets at most one of the two.
        /// </summary>
        private ChannelFactory<IEmptyService<T>> m_ChannelFactory = null;
        private ChannelFactory<IEmptyServiceAsync<T>> m_AsyncChannelFactory = null;

        /// <summary>
        /// Created once by GetServiceClient and reused by every operation and callback, so its
        /// event handlers are attached exactly once.
        /// </summary>
        private ServiceClient<T> m_ServiceClient = null;

        /// <summary>
        /// Built on first use from ServiceAddress and then cached.
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;

        /// <summary>
        /// Serialises the lazy creation in GetServiceClient so that concurrent callers, including
        /// Begin/End callbacks on other threads, receive the same client.
        /// </summary>
        private object m_ServiceClientInstantiationLock = new object();
        private string BaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}", m_Protocol, m_IPAddress, m_Port);
            }
        }

        private string ServiceAddress
        {
            get
            {
                // Collapses doubled slashes, for example "//service1" to "/service1". Replace
                // scans left to right without overlap, so "///a" becomes "//a".
                string lServiceUri = m_ServiceUri.Replace("//", "/");
                // Drops a single leading slash, because the format below adds its own separator. A
                // PathAndQuery of "/svc" taken from a factory endpoint becomes "svc".
                lServiceUri = lServiceUri.StartsWith("/") ? lServiceUri.Remove(0, 1) : lServiceUri;
                return string.Format("{0}://{1}:{2}/{3}", m_Protocol, m_IPAddress, m_Port, lServiceUri);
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
        /// Lazily creates the EndpointAddress from ServiceAddress on the first read and returns the
        /// same instance afterwards. It is used only when GetServiceClient builds its own factory.
        /// </summary>
        private EndpointAddress GetEndpointAddress
        {
            get
            {
                if (m_EndpointAddress == null)
                {
                    m_EndpointAddress = new EndpointAddress(ServiceAddress);
                }

                return m_EndpointAddress;
            }
        }

        /// <summary>
        /// Chooses the binding from the protocol string and the Secured flag. Every matched branch
        /// uses streamed transfer, the same namespace and a maximum message size of Int32.MaxValue
        /// (2147483647 bytes). Any other protocol falls through to an unsecured NetTcpBinding with
        /// default settings. The http and https branches are chosen by Secured, not by the scheme,
        /// so "https" with Secured false gets a BasicHttpBinding without security.
        /// </summary>
        public virtual System.ServiceModel.Channels.Binding GetBinding()
        {
            if (m_Protocol.Equals("net.tcp"))
            {
                if (Secured)
                {
                    // Transport mode secures the TCP channel itself. The unsecured branch below
                    // differs only in SecurityMode.None.
                    NetTcpBinding lTcpBinding = new NetTcpBinding(SecurityMode.Transport);            // to use with netTcpbinding
                    lTcpBinding.Namespace = "http://www.cruds.example/cruds/";
                    lTcpBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    // 2147483647 is Int32.MaxValue, the largest value this property accepts.
                    lTcpBinding.MaxReceivedMessageSize = 2147483647;
                    return lTcpBinding;
                }
                else
                {
                    NetTcpBinding lTcpBinding = new NetTcpBinding(SecurityMode.None);                   // to use with netTcpbinding
                    lTcpBinding.Namespace = "http://www.cruds.example/cruds/";
                    lTcpBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    lTcpBinding.MaxReceivedMessageSize = 2147483647;
                    return lTcpBinding;
                }
            }
            else
            if (m_Protocol.Equals("http") || m_Protocol.Equals("https"))
            {
                if (Secured)
                {
                    BasicHttpsBinding lHttpsBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);          // to use with basicHttpBinding
                    // Transport security with no HTTP client credential: the channel is encrypted,
                    // but the client presents no identity at the HTTP level.
                    lHttpsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    lHttpsBinding.Namespace = "http://www.cruds.example/cruds/";
                    // Text encoding applies only to the HTTP bindings; the TCP branches have no
                    // such setting.
                    lHttpsBinding.TextEncoding = System.Text.Encoding.UTF8;
                    lHttpsBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    lHttpsBinding.MaxReceivedMessageSize = 2147483647;
                    return lHttpsBinding;
                }
                else
                {
                    BasicHttpBinding lHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);                    // to use with basicHttpBinding
                    lHttpBinding.Namespace = "http://www.cruds.example/cruds/";
                    lHttpBinding.TextEncoding = System.Text.Encoding.UTF8;
                    lHttpBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    lHttpBinding.MaxReceivedMessageSize = 2147483647;
                    return lHttpBinding;
                }
            }

            // Fallback for unrecognised protocols. It has none of the streaming or size settings
            // of the branches above.
            return new NetTcpBinding(SecurityMode.None);
        }

        /// <summary>
        /// Returns the shared client, creating it on the first call. A supplied synchronous factory
        /// is used first, then a supplied asynchronous factory, and otherwise a new factory is
        /// built from GetBinding and the cached endpoint. Subclasses can override it to supply
        /// another client.
        /// </summary>
        public virtual ServiceClient<T> GetServiceClient()
        {
            // The null check and the creation both sit inside the lock, so two threads cannot each
            // create a client and attach duplicate handlers.
            lock (m_ServiceClientInstantiationLock)
            {
                if (m_ServiceClient == null)
                {
                    if (m_ChannelFactory != null)
                    {
                        m_ServiceClient = new ServiceClient<T>(m_ChannelFactory, ServiceTitle);
                    }
                    else
                    if (m_AsyncChannelFactory != null)
                    {
                        m_ServiceClient = new ServiceClient<T>(m_AsyncChannelFactory, ServiceTitle);
                    }
                    else
                    {
                        // With no supplied factory, the Asynchronous flag picks the contract.
                        // After an AsynchronousInvocation constructor this flag is false, so the
                        // synchronous contract is built and the client-side async methods are
                        // called on it.
                        if (Asynchronous)
                        {
                            ChannelFactory<IEmptyServiceAsync<T>> lChannelFactory = new ChannelFactory<IEmptyServiceAsync<T>>(GetBinding(), GetEndpointAddress);
                            m_ServiceClient = new ServiceClient<T>(lChannelFactory, ServiceTitle);
                        }
                        else
                        {
                            ChannelFactory<IEmptyService<T>> lChannelFactory = new ChannelFactory<IEmptyService<T>>(GetBinding(), GetEndpointAddress);
                            m_ServiceClient = new ServiceClient<T>(lChannelFactory, ServiceTitle);
                        }
                    }


                    // Subscribed only when the client is first created, inside the null check, so
                    // repeated calls never stack handlers. Each handler simply relays to the
                    // matching base Report method.
                    m_ServiceClient.OnMessage += M_ServiceClient_OnMessage;
                    m_ServiceClient.OnObject += M_ServiceClient_OnObject;
                    m_ServiceClient.OnContentObject += M_ServiceClient_OnContentObject;
                    m_ServiceClient.OnContentObjectList += M_ServiceClient_OnContentObjectList;
                }

                return m_ServiceClient;
            }
        }

        private void M_ServiceClient_OnMessage(object parameter)
        {
            // Wraps the client's plain message in an ActionMessage. A null parameter would throw
            // NullReferenceException at ToString.
            ReportMessage(new ActionMessage() { Message = parameter.ToString() });
        }

        private void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            ReportObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            ReportContentObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObjectList(List<T> contentObjectList, MethodEventArgs eventArgs)
        {
            ReportContentObjectList(contentObjectList, eventArgs);
        }

        /// <summary>
        /// Initializes a new instance of the EmptyServiceController class with default communication parameters :
        /// Protocol=net.tcp, Asynchronous=true.
        /// </summary>
        /// <param name="ipAddress">IP address to use with built-in multicast synchronous communication.</param>
        /// <param name="port">Port to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceUri">Service Uri to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="secured">True if Secured otherwise false.</param>
        public EmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured)
        {
            // Shared base for the address-based constructors. Protocol stays "net.tcp" and
            // Asynchronous stays true unless the chaining constructor changes them afterwards, and
            // this overload itself never throws.
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            m_Secured = secured;
            m_ServiceTitle = serviceTitle;
        }

        /// <summary>
        /// Initializes a new instance of the EmptyServiceController class with built-in multicast synchronous communication.
        /// </summary>
        /// <param name="ipAddress">IP address to use with built-in multicast synchronous communication.</param>
        /// <param name="port">Port to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceUri">Service Uri to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="secured">True if Secured otherwise false.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        public EmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // The flag is stored before the check. Passing false throws, so this overload only
            // produces controllers in Begin/End mode.
            m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }


        /// <summary>
        /// Initializes a new instance of the EmptyServiceController class with 
        /// Asynchronous communication using the caller specified .NET managed service asynchronous channel.
        /// </summary>
        /// <param name="channelFactory">.NET ChannelFactory instance to use.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        public EmptyServiceController(ChannelFactory<IEmptyServiceAsync<T>> channelFactory, string serviceTitle,bool asynchronous)
        {
            // Resets the client state so that the supplied asynchronous factory is the only source
            // GetServiceClient can use. AsynchronousInvocation keeps its false default here.
            m_ChannelFactory = null;
            m_AsyncChannelFactory = null;
            m_ServiceClient = null;
            m_EndpointAddress = null;
            m_ServiceClientInstantiationLock = new object();

            m_AsyncChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_Asynchronous = asynchronous;

            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;

            // Checked after every field is assigned. Passing false throws, so no instance escapes
            // in synchronous mode.
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Initializes a new instance of the EmptyServiceController class with built-in multicast synchronous communication.
        /// </summary>
        /// <param name="ipAddress">IP address to use with built-in multicast synchronous communication.</param>
        /// <param name="port">Port to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceUri">Service Uri to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="secured">True if Secured otherwise false.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        /// <param name="asynchronousInvocation">True if AsynchronousInvocation otherwise false.</param>
        public EmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle,bool secured, bool asynchronous,bool asynchronousInvocation) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // Allowed combinations: asynchronousInvocation true, which forces Asynchronous false
            // whatever was passed, or asynchronousInvocation false with asynchronous true. Both
            // false throws.
            m_AsynchronousInvocation = asynchronousInvocation;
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
        /// Initializes a new instance of the EmptyServiceController class with Asynchronous communication using the caller specified .NET managed service asynchronous channel.
        /// </summary>
        /// <param name="channelFactory">.NET ChannelFactory instance to use.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        /// <param name="asynchronousInvocation">True if AsynchronousInvocation otherwise false.</param>
        public EmptyServiceController(ChannelFactory<IEmptyService<T>> channelFactory, string serviceTitle, bool asynchronous,bool asynchronousInvocation)
        {
            // Same reset as the asynchronous-factory constructor, except that the
            // synchronous-contract factory is kept and GetServiceClient prefers it.
            m_ChannelFactory = null;
            m_AsyncChannelFactory = null;
            m_ServiceClient = null;
            m_EndpointAddress = null;
            m_ServiceClientInstantiationLock = new object();

            m_ChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_AsynchronousInvocation = asynchronousInvocation;

            // Derives protocol, host, port and path from the factory endpoint exactly as the
            // asynchronous-factory constructor does.
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;

            // Same flag rule as the address-based overload: invocation true clears Asynchronous,
            // and invocation false requires asynchronous true.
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
        /// Initializes a new instance of the EmptyServiceController class with built-in multicast synchronous communication.
        /// </summary>
        /// <param name="protocol">Protocol to use with built-in multicast synchronous communication.</param>
        /// <param name="ipAddress">IP address to use with built-in multicast synchronous communication.</param>
        /// <param name="port">Port to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceUri">Service Uri to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="secured">True if Secured otherwise false.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        public EmptyServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous) : this(ipAddress, port, serviceUri, serviceTitle, secured) 
        {
            // Overrides the "net.tcp" default left by the chained constructor. Only "net.tcp",
            // "http" and "https" receive the tuned bindings from GetBinding.
            m_Protocol = protocol;
            m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Initializes a new instance of the EmptyServiceController class with built-in multicast synchronous communication.
        /// </summary>
        /// <param name="protocol">Protocol to use with built-in multicast synchronous communication.</param>
        /// <param name="ipAddress">IP address to use with built-in multicast synchronous communication.</param>
        /// <param name="port">Port to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceUri">Service Uri to use with built-in multicast synchronous communication.</param>
        /// <param name="serviceTitle">Title to identify this CRUD method event messages when being reported.</param>
        /// <param name="secured">True if Secured otherwise false.</param>
        /// <param name="asynchronous">True if Asynchronous otherwise false.</param>
        /// <param name="asynchronousInvocation">True if AsynchronousInvocation otherwise false.</param>
        public EmptyServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle,bool secured, bool asynchronous, bool asynchronousInvocation) : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // Sets the protocol, then applies the same invocation-versus-asynchronous rule as the
            // other overloads that take asynchronousInvocation.
            m_Protocol = protocol;
            m_AsynchronousInvocation = asynchronousInvocation;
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
        /// Create method.
        /// </summary>
        /// <returns>One T object</returns>
        public override T Create()
        {
            // The Begin call returns at once and the service's object arrives later through
            // CreateCallback, so the caller receives null and must listen for the reported content
            // object.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyCreate, Message = "EmptyServiceController asynchronously creating content object." });
                // Passes no state, so CreateCallback relies only on the shared client to finish
                // the call.
                GetServiceClient().BeginEmptyCreate(new AsyncCallback(CreateCallback), null);
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyCreateAsync, Message = "EmptyServiceController asynchronously creating content object using local delegates." });
                // Starts the client-side asynchronous call and returns null; no result is returned
                // here.
                GetServiceClient().CreateAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyCreate, Message = "EmptyServiceController creating content object." });
                // Blocking path: returns the object the service sends back, after reporting the
                // start message.
                return GetServiceClient().Create();
            }
        }


        /// <summary>
        /// Runs when the Begin call completes, possibly on another thread. EndEmptyCreate rethrows
        /// any service or communication failure, and the catch turns it into an exception report
        /// carrying only the message, so nothing propagates out of the callback.
        /// </summary>
        private void CreateCallback(IAsyncResult asyncResult)
        {
            try
            {
                T content = GetServiceClient().EndEmptyCreate(asyncResult);
                ReportContentObject(content, new MethodEventArgs() { MethodType = MethodType.EmptyCreateCallBack });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyCreateCallBack, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Read method. 
        /// </summary>
        /// <returns>One T object</returns>
        public override T Read()
        {
            // Same three-way choice as Create. The Begin path returns null and delivers the object
            // later through ReadCallback.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyRead, Message = "EmptyServiceController asynchronously reading content object." });
                GetServiceClient().BeginEmptyRead(new AsyncCallback(ReadCallback), null);
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyReadAsync, Message = "EmptyServiceController asynchronously reading content object using local delegates." });
                // Client-side async read; the caller receives null.
                GetServiceClient().ReadAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyRead, Message = "EmptyServiceController reading content object." });
                // Blocking read that returns the service's object directly.
                return GetServiceClient().Read();
            }
        }

        /// <summary>
        /// Completes the Begin/End read on the shared client and reports either the object or the
        /// failure message with the EmptyReadCallBack method type.
        /// </summary>
        private void ReadCallback(IAsyncResult asyncResult)
        {
            try
            {
                T content = GetServiceClient().EndEmptyRead(asyncResult);
                ReportContentObject(content, new MethodEventArgs() { MethodType = MethodType.EmptyReadCallBack });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyReadCallBack, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Update method.
        /// </summary>
        /// <returns>One T object</returns>
        public override T Update()
        {
            // Follows the same order as the other operations: Begin/End, then client-side async,
            // then blocking. Only the blocking branch returns the updated object.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyUpdate, Message = "EmptyServiceController asynchronously updating content object." });
                GetServiceClient().BeginEmptyUpdate(new AsyncCallback(UpdateCallback), null);
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyUpdateAsync, Message = "EmptyServiceController asynchronously updating content object using local delegates." });
                GetServiceClient().UpdateAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyUpdate, Message = "EmptyServiceController updating content object." });
                return GetServiceClient().Update();
            }
        }

        /// <summary>
        /// Mirrors CreateCallback for updates. Failures are reported with a null object and
        /// Exception set to true.
        /// </summary>
        private void UpdateCallback(IAsyncResult asyncResult)
        {
            try
            {
                T content = GetServiceClient().EndEmptyUpdate(asyncResult);
                ReportContentObject(content, new MethodEventArgs() { MethodType = MethodType.EmptyUpdateCallBack });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyUpdateCallBack, Exception = true, ExceptionMessage = ex.Message });
            }
        }

        /// <summary>
        /// Delete method.
        /// </summary>
        /// <returns>One T object</returns>
        public override T Delete()
        {
            // Deletes follow the same branching. The asynchronous branches return null, so callers
            // cannot tell failure from success through the return value.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyDelete, Message = "EmptyServiceController asynchronously deleting content object." });
                GetServiceClient().BeginEmptyDelete(new AsyncCallback(DeleteCallback), null);
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyDeleteAsync, Message = "EmptyServiceController asynchronously deleting content object using local delegates." });
                GetServiceClient().DeleteAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyDelete, Message = "EmptyServiceController deleting content object." });
                return GetServiceClient().Delete();
            }
        }

        /// <summary>
        /// Reports the object returned by EndEmptyDelete, or the exception message, under
        /// EmptyDeleteCallBack.
        /// </summary>
        private void DeleteCallback(IAsyncResult asyncResult)
        {
            try
            {
                T content = GetServiceClient().EndEmptyDelete(asyncResult);
                ReportContentObject(content, new MethodEventArgs() { MethodType = MethodType.EmptyDeleteCallBack });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyDeleteCallBack, Exception = true, ExceptionMessage = ex.Message });
            }
        }


        /// <summary>
        /// List method.
        /// </summary>
        /// <returns>One T IEnumerable collection</returns>
        public override List<T> List()
        {
            // List returns a collection only on the blocking path; otherwise it returns null and
            // the list arrives through ListCallback.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyList, Message = "EmptyServiceController asynchronously listing content objects." });
                // An empty MethodStateObject becomes the AsyncState that ListCallback casts back.
                GetServiceClient().BeginEmptyList(new AsyncCallback(ListCallback), new MethodStateObject());
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyListAsync, Message = "EmptyServiceController asynchronously listing content objects using local delegates." });
                GetServiceClient().ListAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyList, Message = "EmptyServiceController listing content objects." });
                return GetServiceClient().List();
            }
        }

        /// <summary>
        /// Results go to ReportContentObjectList rather than ReportContentObject, because the End
        /// call returns a List of T.
        /// </summary>
        private void ListCallback(IAsyncResult asyncResult)
        {
            // The cast runs outside the try, so an AsyncState of another type would throw from the
            // callback instead of being reported.
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                List<T> contentCollection = GetServiceClient().EndEmptyList(asyncResult);
                ReportContentObjectList(contentCollection, new MethodEventArgs() { MethodType = MethodType.EmptyListCallBack });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyListCallBack, Exception=true,ExceptionMessage=ex.Message });
            }
        }

        /// <summary>
        /// Method method. 
        /// </summary>
        /// <returns>Result object</returns>
        public override object EmptyMethod(string target)
        {
            // Carries a caller-chosen target string through all three paths. Only the blocking
            // path returns the service's object.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginEmptyMethod, Message = "EmptyServiceController invoking method asynchronously." });
                // The target is stored in the state object so MethodCallback can attach it to the
                // reported event args, letting listeners match each result to its request.
                GetServiceClient().BeginEmptyMethod(target, new AsyncCallback(MethodCallback), new MethodStateObject() { MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else
            if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyMethodAsync, Message = string.Format("EmptyServiceController invoking method {0} asynchronously using local delegates.",target)});
                // The target reaches the client-side async call, but the method itself returns
                // null.
                GetServiceClient().EmptyMethodAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyMethod, Message = string.Format("EmptyServiceController invoking method {0}.", target) });
                return GetServiceClient().EmptyMethod(target);
            }
        }

        /// <summary>
        /// Reads the target back from AsyncState and includes it as MethodInput in both the success
        /// and the failure report.
        /// </summary>
        private void MethodCallback(IAsyncResult asyncResult)
        {
            // Cast outside the try because both branches below need the MethodInput. A wrong state
            // type would throw here, before either report.
            MethodStateObject stateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                object objectResult = GetServiceClient().EndEmptyMethod(asyncResult);
                // Uses ReportObject instead of ReportContentObject because the result of the
                // method call is an untyped object, not a T.
                ReportObject(objectResult, new MethodEventArgs() { MethodType = MethodType.EmptyMethodCallBack, MethodInput = stateObject.MethodInput });
            }
            catch (Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.EmptyMethodCallBack, MethodInput = stateObject.MethodInput, Exception=true, ExceptionMessage=ex.Message });
            }
        }
    }
}
