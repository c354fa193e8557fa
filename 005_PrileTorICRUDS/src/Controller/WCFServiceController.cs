/*
 * Exposes a remote WCF service through the CRUD controller overrides, so that each create, read,
 * update, delete, list and remote-method call is sent in one of three ways: through Begin/End
 * pairs with a callback, through the client's ...Async methods, or as a blocking call. The
 * constructors take either the address parts or a ready channel factory, and they settle the mode
 * once; a configuration with neither asynchronous mode turned on is rejected with an exception.
 * GetServiceClient builds one client lazily under a lock, either from the injected factory or from
 * GetBinding and a cached endpoint address, and it forwards the client's events to the inherited
 * Report methods. In both asynchronous modes the public methods return null, and the results
 * arrive later through the report methods.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

namespace PrileTor.ICRUDS.Controller {
    /// <summary>
    /// Generic WCF Service Controller
    /// </summary>
    /// <typeparam name="T">Content Object Generic Type</typeparam>
    public class WCFServiceController<T> : WCFCRUDController<T> where T : class {
        /// <summary>
        /// Network Protocol
        /// </summary>
        private string m_Protocol = "net.tcp";
        /// <summary>
        /// IP Address
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        /// <summary>
        /// Port
        /// </summary>
        private string m_Port = "8080";
        /// <summary>
        /// Service URI
        /// </summary>
        private string m_ServiceUri = "service1";
        /// <summary>
        /// Service Title
        /// </summary>
        private string m_ServiceTitle = string.Empty;
        /// <summary>
        /// Is Secured Communication ?
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Asynchronous Communication
        /// </summary>
        private bool m_Asynchronous = true;
        /// <summary>
        /// Asynchronous Invocation
        /// </summary>
        private bool m_AsynchronousInvocation = false;
        /// <summary>
        /// Channel Factory
        /// </summary>
        private ChannelFactory<IWCFService<T>> m_ChannelFactory = null;
        /// <summary>
        /// Async Channel Factory
        /// </summary>
        private ChannelFactory<IWCFServiceAsync<T>> m_AsyncChannelFactory = null;
        /// <summary>
        /// Service Client
        /// </summary>
        private WCFServiceClient<T> m_WCFServiceClient = null;
        /// <summary>
        /// Service Client EndPoint Address
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;
        /// <summary>
        /// Service Client Instantiation Lock
        /// </summary>
        private object m_ServiceClientInstantiationLock = new object();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">Service URI</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="secured">Is Secured Communication ?</param>
        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured) {
            // Stores the address parts and the security flag exactly as given. The protocol stays
            // "net.tcp" and Asynchronous stays true, so a controller built only through this
            // overload uses Begin/End calls. Nothing is validated here: a malformed host or port
            // shows up only when GetEndpointAddress first builds an EndpointAddress from
            // ServiceAddress, which throws UriFormatException for a URI that cannot be parsed.
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            // Secured is read only by GetBinding, where it chooses the transport-security variant
            // of the binding for the protocol.
            m_Secured = secured;
            m_ServiceTitle = serviceTitle;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">Service URI</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="secured">Is Secured Communication ?</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous) 
            : this(ipAddress, port, serviceUri, serviceTitle, secured) {
            // The flag is stored before the check. When it is false the constructor throws, so
            // this overload never yields an instance with Asynchronous false, and callers must
            // pass true.
            m_Asynchronous = asynchronous;
            if(!asynchronous) {
                // Synchronous Not Supported for now.
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="channelFactory">Async Channel Factory</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        public WCFServiceController(ChannelFactory<IWCFServiceAsync<T>> channelFactory, string serviceTitle, bool asynchronous) {
            // Only the async factory is kept and m_ChannelFactory stays null, so GetServiceClient
            // takes its second branch and wraps this factory unchanged.
            m_AsyncChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_Asynchronous = asynchronous;
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
            // The check comes after every field is assigned. If it throws, the half-filled
            // instance is never handed to the caller.
            if (!asynchronous) {
                // Synchronous Not Supported for now.
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">Service URI</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="secured">Is Secured Communication ?</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        /// <param name="asynchronousInvocation">Is AsynchronousTargetInvocation ?</param>
        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous, bool asynchronousInvocation) 
            : this(ipAddress, port, serviceUri, serviceTitle, secured) {
            // asynchronousInvocation wins over asynchronous. Every operation below tests
            // Asynchronous first, so forcing Asynchronous to false here is what sends calls to the
            // client's ...Async methods instead of the Begin/End pairs.
            m_AsynchronousInvocation = asynchronousInvocation;
            if (asynchronousInvocation) {
                m_Asynchronous = false;
            }
            else {
                // Without invocation mode, the asynchronous flag decides and false is rejected.
                // The accepted combinations are therefore invocation true with any asynchronous
                // value, which gives invocation mode, and invocation false with asynchronous true,
                // which gives Begin/End mode.
                m_Asynchronous = asynchronous;
                if (!asynchronous) {
                    // Synchronous Not Supported for now.
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="channelFactory">Channel Factory</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        /// <param name="asynchronousInvocation">Is AsynchronousTargetInvocation ?</param>
        public WCFServiceController(ChannelFactory<IWCFService<T>> channelFactory, string serviceTitle, bool asynchronous, bool asynchronousInvocation) {
            // The synchronous factory is stored for the first branch of GetServiceClient.
            // m_Secured keeps its default of false, because with an injected factory the security
            // comes from the factory's own binding and GetBinding is not called.
            m_ChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_AsynchronousInvocation = asynchronousInvocation;
            // Parses the endpoint URI the same way as the async-factory constructor; these values
            // only feed the read-only properties.
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
            // In invocation mode the injected factory is wrapped as it is. Otherwise Asynchronous
            // becomes true and GetServiceClient builds an async factory from this factory's
            // binding and address.
            if (asynchronousInvocation) {
                m_Asynchronous = false;
            }
            else {
                m_Asynchronous = asynchronous;
                if (!asynchronous) {
                    // Synchronous Not Supported for now.
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="protocol">Network Protocol</param>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">Service URI</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="secured">Is Secured Communication ?</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        public WCFServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous)
            : this(ipAddress, port, serviceUri, serviceTitle, secured) {
            // Protocol overrides the "net.tcp" default after the chained constructor has run. It
            // picks the binding family in GetBinding and the scheme in ServiceAddress. Only exact,
            // case-sensitive "net.tcp", "http" and "https" match in GetBinding: "NET.TCP" falls
            // through to the default binding, yet still appears in the address as written.
            m_Protocol = protocol;
            m_Asynchronous = asynchronous;
            if (!asynchronous) {
                // Synchronous Not Supported for now.
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="protocol">Network Protocol</param>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">Service URI</param>
        /// <param name="serviceTitle">Service Title</param>
        /// <param name="secured">Is Secured Communication ?</param>
        /// <param name="asynchronous">Is Asynchronous Communication ?</param>
        /// <param name="asynchronousInvocation">Is AsynchronousTargetInvocation ?</param>
        public WCFServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous, bool asynchronousInvocation)
            : this(ipAddress, port, serviceUri, serviceTitle, secured) {
            // Combines the protocol override with the same invocation-over-asynchronous precedence
            // as the other overloads that take an invocation flag.
            m_Protocol = protocol;
            m_AsynchronousInvocation = asynchronousInvocation;
            if (asynchronousInvocation) {
                m_Asynchronous = false;
            }
            else {
                m_Asynchronous = asynchronous;
                if (!asynchronous) {
                    // Synchronous Not Supported for now.
                    throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }
        /// <summary>
        /// Base Address
        /// </summary>
        private string BaseAddress {
            get {
                return string.Format("{0}://{1}:{2}", m_Protocol, m_IPAddress, m_Port);
            }
        }
        /// <summary>
        /// Service URI
        /// </summary>
        private string ServiceAddress {
            get {
                string uri = m_ServiceUri.Replace("//", "/");
                uri = ((uri.StartsWith("/")) ? uri.Remove(0, 1) : uri);
                return string.Format("{0}://{1}:{2}/{3}", m_Protocol, m_IPAddress, m_Port, uri);
            }
        }
        /// <summary>
        /// IP Address
        /// </summary>
        public string IPAddress {
            get {
                // There are no setters for the address parts, so they cannot change after
                // construction, and the endpoint address cached by GetEndpointAddress cannot go
                // stale.
                return m_IPAddress;
            }
        }
        /// <summary>
        /// Port
        /// </summary>
        public string Port {
            get {
                return m_Port;
            }
        }
        /// <summary>
        /// Service URI
        /// </summary>
        public string ServiceUri {
            get {
                return m_ServiceUri;
            }
        }
        /// <summary>
        /// Service Title
        /// </summary>
        public string ServiceTitle {
            get {
                return m_ServiceTitle;
            }
            set {
                // Only the field changes. The string already passed to a client that
                // GetServiceClient created earlier stays the same.
                m_ServiceTitle = value;
            }
        }
        /// <summary>
        /// Secured Communication ?
        /// </summary>
        public bool Secured {
            get {
                return m_Secured;
            }
        }
        /// <summary>
        /// Asynchronous Communication ?
        /// </summary>
        public bool Asynchronous {
            get {
                // Asynchronous and AsynchronousInvocation are never both true, because every
                // constructor that sets invocation to true forces Asynchronous to false.
                return m_Asynchronous;
            }
        }
        /// <summary>
        /// Asynchronous TargetInvocation ?
        /// </summary>
        public bool AsynchronousInvocation {
            get {
                return m_AsynchronousInvocation;
            }
        }
        /// <summary>
        /// Binding
        /// </summary>
        /// <returns></returns>
        public virtual System.ServiceModel.Channels.Binding GetBinding() {
            // string.Equals compares ordinally and is case-sensitive. A null m_Protocol, possible
            // when a null protocol is passed to a constructor, throws NullReferenceException here.
            if (m_Protocol.Equals("net.tcp")) {
                if (Secured) {
                    // Transport security on net.tcp encrypts and authenticates at the channel
                    // level; the client credential type is left at the binding's default.
                    NetTcpBinding securedNetTcpBinding = new NetTcpBinding(SecurityMode.Transport);
                    // Sets the XML namespace the binding reports in metadata. All four configured
                    // bindings use the same value, while the fallback binding at the end keeps the
                    // framework default.
                    securedNetTcpBinding.Namespace = "http://services.example/cruds/";
                    // Streamed transfer passes message bodies as a stream instead of buffering
                    // whole messages, which goes together with the raised receive limit below.
                    securedNetTcpBinding.TransferMode = TransferMode.Streamed;
                    // int.MaxValue lifts the default receive size limit so that large lists and
                    // content objects can arrive.
                    securedNetTcpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return securedNetTcpBinding;
                }
                else {
                    // Same settings as the secured branch, but with SecurityMode.None, so there is
                    // neither transport encryption nor authentication.
                    NetTcpBinding unsecuredNetTcpBinding = new NetTcpBinding(SecurityMode.None);
                    unsecuredNetTcpBinding.Namespace = "http://services.example/cruds/";
                    unsecuredNetTcpBinding.TransferMode = TransferMode.Streamed;
                    unsecuredNetTcpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return unsecuredNetTcpBinding;
                }
            }
            else if (m_Protocol.Equals("http") || m_Protocol.Equals("https")) {
                if (Secured) {
                    // BasicHttpsBinding in Transport mode runs over HTTPS. ClientCredentialType
                    // None means the server is authenticated by its certificate while the client
                    // sends no credential.
                    BasicHttpsBinding securedBasicHttpBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
                    securedBasicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    securedBasicHttpBinding.Namespace = "http://services.example/cruds/";
                    // SOAP text messages on both HTTP branches are encoded as UTF-8.
                    securedBasicHttpBinding.TextEncoding = Encoding.UTF8;
                    securedBasicHttpBinding.TransferMode = TransferMode.Streamed;
                    // Same receive limit as the net.tcp branches, so large lists arrive over HTTP
                    // too.
                    securedBasicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return securedBasicHttpBinding;
                }
                else {
                    // Plain HTTP with no message or transport security; the other settings match
                    // the secured HTTP branch.
                    BasicHttpBinding unsecuredBasicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    unsecuredBasicHttpBinding.Namespace = "http://services.example/cruds/";
                    unsecuredBasicHttpBinding.TextEncoding = Encoding.UTF8;
                    unsecuredBasicHttpBinding.TransferMode = TransferMode.Streamed;
                    unsecuredBasicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return unsecuredBasicHttpBinding;
                }
            }
            else {
                // Any other protocol string, including case variants of the three above, gets a
                // bare NetTcpBinding with no security. Namespace, streaming and size keep their
                // defaults, so the receive limit stays at 65,536 bytes.
                return new NetTcpBinding(SecurityMode.None);
            }
        }
        /// <summary>
        /// Service Client
        /// </summary>
        public virtual WCFServiceClient<T> GetServiceClient() {
            // The lock makes sure only one client is ever built. Concurrent first callers, such as
            // a callback thread and a caller thread, all get the same instance, and the handlers
            // below are attached exactly once. Every later call still takes the lock and returns
            // the cached instance, and that includes each callback fetching the client for its End
            // call.
            lock (m_ServiceClientInstantiationLock) {
                if (m_WCFServiceClient == null) {
                    // An injected factory takes precedence over the address fields. With
                    // Asynchronous, a synchronous factory's endpoint serves the Begin/End client.
                    if (m_ChannelFactory != null) {
                        // In invocation mode, where Asynchronous is false, the injected
                        // synchronous factory is handed to the client as it is.
                        m_WCFServiceClient = Asynchronous
                            ? new WCFServiceClient<T>(new ChannelFactory<IWCFServiceAsync<T>>(m_ChannelFactory.Endpoint.Binding, m_ChannelFactory.Endpoint.Address), ServiceTitle)
                            : new WCFServiceClient<T>(m_ChannelFactory, ServiceTitle);
                    }
                    else if (m_AsyncChannelFactory != null) {
                        // The async factory is wrapped whatever the flags say. Its constructor
                        // only succeeds with Asynchronous true, so calls go through the Begin/End
                        // pairs.
                        m_WCFServiceClient = new WCFServiceClient<T>(m_AsyncChannelFactory, ServiceTitle);
                    }
                    else {
                        // Without an injected factory, the binding comes from the overridable
                        // GetBinding and the address from the cached GetEndpointAddress. The
                        // factory's contract follows Asynchronous, so invocation-mode controllers
                        // get the synchronous contract.
                        if (Asynchronous) {
                            ChannelFactory<IWCFServiceAsync<T>> channel 
                                = new ChannelFactory<IWCFServiceAsync<T>>(GetBinding(), GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channel, ServiceTitle);
                        }
                        else {
                            ChannelFactory<IWCFService<T>> channel
                                = new ChannelFactory<IWCFService<T>>(GetBinding(), GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channel, ServiceTitle);
                        }
                    }
                    // Subscribing inside the null check ties forwarding to creation. If these
                    // lines ran on every call, each call would add another handler and every event
                    // would be reported repeatedly.
                    m_WCFServiceClient.OnMessage += this.M_ServiceClient_OnMessage;
                    m_WCFServiceClient.OnObject += this.M_ServiceClient_OnObject;
                    m_WCFServiceClient.OnContentObject += this.M_ServiceClient_OnContentObject;
                    m_WCFServiceClient.OnContentObjectList += this.M_ServiceClient_OnContentObjectList;
                }
                // Every branch above assigns a client, so a call that returns normally never
                // returns null.
                return m_WCFServiceClient;
            }
        }
        /// <summary>
        /// Service Client Message Received Event Handler
        /// </summary>
        /// <param name="parameter"></param>
        private void M_ServiceClient_OnMessage(object parameter) {
            // The cast assumes OnMessage carries an ActionMessage; any other payload throws
            // InvalidCastException on the thread that raises the event.
            ReportMessage((ActionMessage)parameter);
        }
        /// <summary>
        /// Service Client Object Received Event Handler
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="eventArgs"></param>
        private void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs) {
            // Forwards the untyped result together with the client's own MethodEventArgs,
            // unchanged.
            ReportObject(contentObject, eventArgs);
        }
        /// <summary>
        /// Service Client Content Object Received Event Handler
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="eventArgs"></param>
        private void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs) {
            // Forwards a typed content object and its event arguments to the inherited report
            // path.
            ReportContentObject(contentObject, eventArgs);
        }
        /// <summary>
        /// Service Client Content Object List Received Event Handler
        /// </summary>
        /// <param name="contentObjectList"></param>
        /// <param name="eventArgs"></param>
        private void M_ServiceClient_OnContentObjectList(List<T> contentObjectList, MethodEventArgs eventArgs) {
            // Forwards a list result, which may be null or empty, exactly as the client raised it.
            ReportContentObjectList(contentObjectList, eventArgs);
        }
        /// <summary>
        /// Service Client EndPoint Address
        /// </summary>
        private EndpointAddress GetEndpointAddress {
            get {
                // Built once from ServiceAddress and reused for every factory created later. It is
                // read only inside GetServiceClient's lock, so the lazy null check does not race
                // there.
                if (m_EndpointAddress == null) {
                    m_EndpointAddress = new EndpointAddress(ServiceAddress);
                }
                return m_EndpointAddress;
            }
        }
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Create(T contentObject) {
            // Every operation below uses the same order. Begin/End is used when Asynchronous is
            // set, the client's ...Async method when AsynchronousInvocation is set, and a blocking
            // call otherwise. In both asynchronous modes null comes back at once, so callers must
            // not read null as failure; with Begin/End the object arrives through CreateCallback.
            if (Asynchronous) {
                // The message is reported before the request is sent. If BeginCreate itself
                // throws, the exception leaves Create directly; only failures that surface in
                // EndCreate become exception reports.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginCreate, Message = "WCFServiceController asynchronously creating content object." });
                // The state is null because CreateCallback needs no context; its report carries
                // only the MethodType.
                GetServiceClient().BeginCreate(contentObject, CreateCallback, null);
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.CreateAsync, Message = "WCFServiceController asynchronously creating content object using local delegates." });
                GetServiceClient().CreateAsync(contentObject);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "WCFServiceController creating content object." });
                // The blocking path returns the server's object directly, and no callback report
                // follows.
                return GetServiceClient().Create(contentObject);
            }
        }
        /// <summary>
        /// Create Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void CreateCallback(IAsyncResult asyncResult) {
            // The callback may run on a thread other than the caller's. GetServiceClient returns
            // the same cached client that started the call, which EndCreate needs in order to
            // match the IAsyncResult.
            try {
                // EndCreate rethrows any error from the remote call, such as a fault, a timeout or
                // a communication failure, so all of them land in the catch below.
                T contentObject = GetServiceClient().EndCreate(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.CreateCallBack });
            }
            catch (Exception exception) {
                // Any exception turns into an exception report with a null object that carries
                // only the message. Nothing is rethrown, so a failed call never escapes the
                // callback thread, but the exception type and stack trace are dropped.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.CreateCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Read
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override T Read(object id) {
            if (Asynchronous) {
                // id.ToString() runs before any request in every branch, so a null id throws
                // NullReferenceException from Read itself. An id of 42 gives "WCFServiceController
                // asynchronously reading 42 content object."
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginRead, Message = string.Format("WCFServiceController asynchronously reading {0} content object.", id.ToString()) });
                // As with Create, no state is passed, so the callback report cannot say which id
                // was requested.
                GetServiceClient().BeginRead(id, ReadCallback, null);
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.ReadAsync, Message = string.Format("WCFServiceController asynchronously reading {0} content object using local delegates.", id.ToString()) });
                GetServiceClient().ReadAsync(id);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = string.Format("WCFServiceController reading {0} content object.", id.ToString()) });
                // The blocking read returns whatever the service sends back, including null, with
                // no extra report.
                return GetServiceClient().Read(id);
            }
        }
        /// <summary>
        /// Read Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void ReadCallback(IAsyncResult asyncResult) {
            try {
                // The result is reported even when it is null, so a missing id looks like a
                // successful read of null rather than an exception.
                T contentObject = GetServiceClient().EndRead(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.ReadCallBack });
            }
            catch (Exception exception) {
                // Read failures are reported with MethodType.ReadCallBack, the flag set and the
                // message text.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.ReadCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Update(T contentObject) {
            // Uses the same three-way mode choice as Create; only the operation and the MethodType
            // values differ.
            if (Asynchronous) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginUpdate, Message = "WCFServiceController asynchronously updating content object." });
                // The updated object comes back through UpdateCallback; the return value here is
                // always null.
                GetServiceClient().BeginUpdate(contentObject, UpdateCallback, null);
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.UpdateAsync, Message = "WCFServiceController asynchronously updating content object using local delegates." });
                GetServiceClient().UpdateAsync(contentObject);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "WCFServiceController updating content object." });
                // Blocking update: the server's version of the object is returned to the caller.
                return GetServiceClient().Update(contentObject);
            }
        }
        /// <summary>
        /// Update Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void UpdateCallback(IAsyncResult asyncResult) {
            try {
                // The object the service returns after the update is reported, which may differ
                // from the object that was sent.
                T contentObject = GetServiceClient().EndUpdate(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.UpdateCallBack });
            }
            catch (Exception exception) {
                // Update failures are swallowed here after being reported.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.UpdateCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Delete(T contentObject) {
            // Delete takes the whole content object, not an id, and the service returns an object
            // in every mode.
            if (Asynchronous) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginDelete, Message = "WCFServiceController asynchronously deleting content object." });
                // The deleted object is reported later by DeleteCallback, tagged DeleteCallBack.
                GetServiceClient().BeginDelete(contentObject, DeleteCallback, null);
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.DeleteAsync, Message = "WCFServiceController asynchronously deleting content object using local delegates." });
                GetServiceClient().DeleteAsync(contentObject);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "WCFServiceController deleting content object." });
                // Blocking delete returns the service's result directly to the caller.
                return GetServiceClient().Delete(contentObject);
            }
        }
        /// <summary>
        /// Delete Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void DeleteCallback(IAsyncResult asyncResult) {
            try {
                // Whatever the service returns for the deletion is reported as a content object.
                T contentObject = GetServiceClient().EndDelete(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.DeleteCallBack });
            }
            catch (Exception exception) {
                // Failed deletes produce an exception report with a null object.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.DeleteCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// List
        /// </summary>
        /// <param name="searchInput"></param>
        /// <returns></returns>
        public override List<T> List(SearchInput searchInput) {
            if (Asynchronous) {
                // The search input travels as AsyncState inside a MethodStateObject so that
                // ListCallback can attach it to the report, letting listeners match a result to
                // its query when several lists are in flight.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginList, Message = "WCFServiceController asynchronously listing content objects." });
                GetServiceClient().BeginList(searchInput, ListCallback, new MethodStateObject() { SearchInput = searchInput });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.ListAsync, Message = "WCFServiceController asynchronously listing content objects using local delegates." });
                // Invocation mode passes only the search input; how the result comes back is up to
                // the client.
                GetServiceClient().ListAsync(searchInput);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "WCFServiceController listing content objects." });
                // The blocking list returns the service's list as it is, whether null or empty.
                return GetServiceClient().List(searchInput);
            }
        }
        /// <summary>
        /// List Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void ListCallback(IAsyncResult asyncResult) {
            // The state is read before the try so that the catch can also attach the search input.
            // List always passes a MethodStateObject, so the cast holds for every call started
            // here.
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                List<T> listOfContentObject = GetServiceClient().EndList(asyncResult);
                // Each list report carries the SearchInput it answered, so consumers can tell
                // concurrent results apart.
                ReportContentObjectList(listOfContentObject, new MethodEventArgs() { SearchInput = methodStateObject.SearchInput, MethodType = MethodType.ListCallBack });
            }
            catch (Exception exception) {
                // A failed list reports the same SearchInput with the flag and message, which lets
                // a listener clear the pending state of that particular query.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.ListCallBack, SearchInput = methodStateObject.SearchInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object Method(string target) {
            if (Asynchronous) {
                // Target is the name of the remote method; it appears in the message, for example
                // "WCFServiceController invoking method Rebuild asynchronously."
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethod, Message = string.Format("WCFServiceController invoking method {0} asynchronously.", target) });
                // The state carries a MethodInput holding only Target, so MethodCallback can
                // report which method produced the result.
                GetServiceClient().BeginMethod(target, MethodCallback, new MethodStateObject() { MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodAsync, Message = string.Format("WCFServiceController invoking method {0} asynchronously using local delegates.", target) });
                GetServiceClient().MethodAsync(target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("WCFServiceController invoking method {0}.", target) });
                // The blocking call returns the untyped result exactly as the service gives it.
                return GetServiceClient().Method(target);
            }
        }
        /// <summary>
        /// Method Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodCallback(IAsyncResult asyncResult) {
            // As in ListCallback, the state cast happens outside the try so that both outcomes can
            // carry the MethodInput.
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                object objectResult = GetServiceClient().EndMethod(asyncResult);
                // The result is reported as an untyped object together with the target it came
                // from.
                ReportObject(objectResult, new MethodEventArgs() { MethodType = MethodType.MethodCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // Failures keep the target, so a listener can tell which remote method failed.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method that has a content object as input and a content object as return object.
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object MethodObject(object contentObject, string target) {
            if (Asynchronous) {
                // MethodObject sends an untyped argument along with the target name and expects an
                // untyped result.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodObject, Message = string.Format("WCFServiceController invoking content method {0} asynchronously.", target) });
                // The state records only the target, not the argument object, so the callback
                // report cannot include the input that was sent.
                GetServiceClient().BeginMethodObject(contentObject, target, MethodObjectCallback, new MethodStateObject() { MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObjectAsync, Message = string.Format("WCFServiceController invoking content method {0} asynchronously using local delegates.", target) });
                GetServiceClient().MethodObjectAsync(contentObject, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("WCFServiceController invoking content method {0}.", target) });
                // The argument and the result are passed straight through in the blocking path.
                return GetServiceClient().MethodObject(contentObject, target);
            }
        }
        /// <summary>
        /// Method Object Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodObjectCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                // The result of EndMethodObject is reported through the untyped report path, as
                // for Method.
                object objectResult = GetServiceClient().EndMethodObject(asyncResult);
                ReportObject(objectResult, new MethodEventArgs() { MethodType = MethodType.MethodObjectCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // Failures are reported with the target and the message, and are not rethrown.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodObjectCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method Content
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override T MethodContent(T contentObject, string target) {
            if (Asynchronous) {
                // MethodContent is the typed form: a T goes in and a T comes back, which is
                // reported through the content-object path instead of the untyped one.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodContent, Message = "WCFServiceController asynchronously invoke remote target method with content object." });
                // As with the other target methods, only the target is kept as state.
                GetServiceClient().BeginMethodContent(contentObject, target, MethodContentCallback, new MethodStateObject() { MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodContentAsync, Message = "WCFServiceController asynchronously invoke remote target method with content object using local delegates." });
                GetServiceClient().MethodContentAsync(contentObject, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodContent, Message = "WCFServiceController synchronously invoke remote target method with content object." });
                // The blocking path returns the typed object.
                return GetServiceClient().MethodContent(contentObject, target);
            }
        }
        /// <summary>
        /// Method Content Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodContentCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                // A T result goes to ReportContentObject, carrying the MethodInput of the call.
                T contentObject = GetServiceClient().EndMethodContent(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodContentCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // Typed-method failures reuse the exception report with a null object.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodContentCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method Content List
        /// </summary>
        /// <param name="contentObjects"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<T> MethodContentList(List<T> contentObjects, string target) {
            if (Asynchronous) {
                // Sends a whole list of T together with the target; the list reference is passed
                // on as it is, whether null or empty.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodContentList, Message = "WCFServiceController asynchronously invoke target method with list of content objects." });
                // The result list comes back through MethodContentListCallback.
                GetServiceClient().BeginMethodContentList(contentObjects, target, MethodContentListCallback, new MethodStateObject() { MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodContentListAsync, Message = "WCFServiceController asynchronously invoke target method with list of content objects using local delegates." });
                GetServiceClient().MethodContentListAsync(contentObjects, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodContentList, Message = "WCFServiceController synchronously invoke target method with list of content objects." });
                // The blocking path returns the list from the service directly.
                return GetServiceClient().MethodContentList(contentObjects, target);
            }
        }
        /// <summary>
        /// Method Content List Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodContentListCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                // The returned list is reported through the list path, tagged with the target
                // rather than with a search input.
                List<T> contentObjects = GetServiceClient().EndMethodContentList(asyncResult);
                ReportContentObjectList(contentObjects, new MethodEventArgs() { MethodType = MethodType.MethodContentListCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // Failures carry the target so that a listener can match them to the request.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodContentListCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method Search
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override T MethodSearch(SearchInput searchInputObject, string target) {
            if (Asynchronous) {
                // Search-based target methods send a SearchInput instead of content objects and
                // return a single T.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodSearch, Message = "WCFServiceController asynchronously invoke remote target method with search input object." });
                // This state carries both the SearchInput and the target, so the callback report
                // identifies the query and the method.
                GetServiceClient().BeginMethodSearch(searchInputObject, target, MethodSearchCallback, new MethodStateObject() { SearchInput = searchInputObject, MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearchAsync, Message = "WCFServiceController asynchronously invoke remote target method with search input object using local delegates." });
                GetServiceClient().MethodSearchAsync(searchInputObject, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearch, Message = "WCFServiceController synchronously invoke remote target method with search input object." });
                // The blocking search returns the single T directly.
                return GetServiceClient().MethodSearch(searchInputObject, target);
            }
        }
        /// <summary>
        /// Method Search Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodSearchCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                T contentObject = GetServiceClient().EndMethodSearch(asyncResult);
                // Both the SearchInput and the MethodInput from the state are copied into the
                // report.
                ReportContentObject(contentObject, new MethodEventArgs() { MethodType = MethodType.MethodSearchCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // The failure report keeps the same pair of identifiers as a successful one.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method Search List
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<T> MethodSearchList(SearchInput searchInputObject, string target) {
            if (Asynchronous) {
                // Same pattern as MethodSearch, but the service returns a list of T.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodSearchList, Message = "WCFServiceController asynchronously invoke target method with search input object." });
                // The SearchInput and the target both travel as state for
                // MethodSearchListCallback.
                GetServiceClient().BeginMethodSearchList(searchInputObject, target, MethodSearchListCallback, new MethodStateObject() { SearchInput = searchInputObject, MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearchListAsync, Message = "WCFServiceController asynchronously invoke target method with search input object using local delegates." });
                GetServiceClient().MethodSearchListAsync(searchInputObject, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearchList, Message = "WCFServiceController synchronously invoke target method with search input object." });
                // The blocking path returns the list directly.
                return GetServiceClient().MethodSearchList(searchInputObject, target);
            }
        }
        /// <summary>
        /// Method Search List Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodSearchListCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                List<T> contentObjects = GetServiceClient().EndMethodSearchList(asyncResult);
                // The list is reported with its query and target, so concurrent searches stay
                // apart.
                ReportContentObjectList(contentObjects, new MethodEventArgs() { MethodType = MethodType.MethodSearchListCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // Failed search lists are reported with the same identifiers and the exception
                // message.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchListCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        /// <summary>
        /// Method Search Object
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object MethodSearchObject(SearchInput searchInputObject, string target) {
            if (Asynchronous) {
                // The untyped variant of the search calls: a SearchInput and a target go in, and
                // any object comes back.
                ReportMessage(new ActionMessage() { MethodType = MethodType.BeginMethodSearchObject, Message = "WCFServiceController asynchronously invoke remote target method with search input object." });
                // The state again carries both the SearchInput and the target.
                GetServiceClient().BeginMethodSearchObject(searchInputObject, target, MethodSearchObjectCallback, new MethodStateObject() { SearchInput = searchInputObject, MethodInput = new MethodInput() { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation) {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearchObjectAsync, Message = "WCFServiceController asynchronously invoke remote target method with search input object using local delegates." });
                GetServiceClient().MethodSearchObjectAsync(searchInputObject, target);
                return null;
            }
            else {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodSearchObject, Message = "WCFServiceController synchronously invoke remote target method with search input object." });
                // The blocking path returns the untyped result.
                return GetServiceClient().MethodSearchObject(searchInputObject, target);
            }
        }
        /// <summary>
        /// Method Search Object Callback
        /// </summary>
        /// <param name="asyncResult"></param>
        private void MethodSearchObjectCallback(IAsyncResult asyncResult) {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try {
                // The untyped result goes through ReportObject instead of the content-object path.
                object objectResult = GetServiceClient().EndMethodSearchObject(asyncResult);
                ReportObject(objectResult, new MethodEventArgs() { MethodType = MethodType.MethodSearchObjectCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception) {
                // As with every callback here, the exception is reported rather than rethrown.
                ReportExceptionObject(null, new MethodEventArgs() { MethodType = MethodType.MethodSearchObjectCallBack, SearchInput = methodStateObject.SearchInput, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }
    }
}
