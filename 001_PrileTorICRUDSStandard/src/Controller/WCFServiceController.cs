/*
 * Client-side controller that forwards CRUD, list and remote-method calls for content objects of
 * type T to a WCF service, picking one of three call modes. The constructors either build the
 * endpoint from protocol, host, port and path, or read it from a supplied ChannelFactory, and they
 * set the two mode flags. Asynchronous is tested first and uses Begin/End pairs whose private
 * callbacks report the outcome; AsynchronousInvocation uses the client's XxxAsync methods; only
 * with both flags false is the service result returned directly. GetServiceClient builds one
 * WCFServiceClient on first use under a lock and wires its four events to relay handlers, and each
 * operation and callback reaches the service through that cached client. In both non-direct modes
 * the public methods return null, and results arrive only through the Report calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using Newtonsoft.Json;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// Each public operation first reports an ActionMessage describing the call, then dispatches in
    /// the mode chosen at construction; the flags have no setters, so the mode stays fixed for the
    /// controller's lifetime.
    /// </summary>
    public class WCFServiceController<T> : WCFCRUDController<T> where T : class
    {
        /// <summary>
        /// Scheme used both in ServiceAddress and in GetBinding's choice of binding; the defaults
        /// here apply only where a constructor leaves a field untouched.
        /// </summary>
        private string m_Protocol = "net.tcp";
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "8080";
        private string m_ServiceUri = "service1";
        private string m_ServiceTitle = String.Empty;
        /// <summary>
        /// Read only by GetBinding, so it has no effect when a ChannelFactory is supplied, since
        /// that path never calls GetBinding.
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Defaults to true, so the five-argument constructor alone yields Begin/End mode.
        /// </summary>
        private bool m_Asynchronous = true;

        /// <summary>
        /// When true, the constructors force m_Asynchronous to false so that the XxxAsync branch,
        /// tested second, is the one that runs.
        /// </summary>
        private bool m_AsynchronousInvocation = false;

        /// <summary>
        /// Supplied synchronous-contract factory; when set it takes priority over everything else
        /// in GetServiceClient.
        /// </summary>
        private ChannelFactory<IWCFService<T>> m_ChannelFactory = null;
        /// <summary>
        /// Supplied asynchronous-contract factory, used as is by GetServiceClient when no
        /// synchronous factory was given.
        /// </summary>
        private ChannelFactory<IWCFServiceAsync<T>> m_AsyncChannelFactory = null;
        /// <summary>
        /// Created once by GetServiceClient and reused by every call and callback, so a Begin call
        /// and its End call go to the same client.
        /// </summary>
        private WCFServiceClient<T> m_WCFServiceClient = null;
        /// <summary>
        /// Cached by GetEndpointAddress; built once from ServiceAddress and not rebuilt afterwards.
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;
        /// <summary>
        /// Guards the single creation of m_WCFServiceClient, since the callbacks may call
        /// GetServiceClient on a thread other than the caller's.
        /// </summary>
        private object m_ServiceClientInstantiationLock = new object();
        /// <summary>
        /// Base constructor that only stores endpoint data; it leaves the mode at its defaults
        /// (Begin/End, no invocation), and each other string-based constructor chains to it first.
        /// </summary>
        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured)
        {
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            m_Secured = secured;
            m_ServiceTitle = serviceTitle;
        }

        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle,
           bool secured, bool asynchronous)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            m_Asynchronous = asynchronous;
            // Rejecting false here means this overload can only produce a Begin/End controller;
            // the field is set before the throw, but the object is discarded with the exception.
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Takes the endpoint from the given factory's address, so host, port and path come from
        /// the factory rather than from arguments. Secured stays false, and GetServiceClient uses
        /// this factory directly.
        /// </summary>
        public WCFServiceController(ChannelFactory<IWCFServiceAsync<T>> channelFactory, string serviceTitle, bool asynchronous)
        {
            m_AsyncChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_Asynchronous = asynchronous;
            // Reading channelFactory.Endpoint means a null factory throws here, before any mode
            // check.
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// With asynchronousInvocation true the asynchronous argument is ignored and m_Asynchronous
        /// becomes false, e.g. (…, true, true) gives XxxAsync mode; with it false, asynchronous
        /// must be true or the constructor throws.
        /// </summary>
        public WCFServiceController(string ipAddress, string port, string serviceUri, string serviceTitle,
           bool secured, bool asynchronous, bool asynchronousInvocation)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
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
        /// Same flag rules as the overload above, but the endpoint is read from a
        /// synchronous-contract factory; GetServiceClient builds an asynchronous factory from its
        /// binding and address when Asynchronous is true.
        /// </summary>
        public WCFServiceController(ChannelFactory<IWCFService<T>> channelFactory, string serviceTitle, bool asynchronous, bool asynchronousInvocation)
        {
            m_ChannelFactory = channelFactory;
            m_ServiceTitle = serviceTitle;
            m_AsynchronousInvocation = asynchronousInvocation;
            m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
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
        /// Like the asynchronous overload without a protocol, but it overrides the scheme after the
        /// chained constructor runs; the scheme chooses the binding in GetBinding.
        /// </summary>
        public WCFServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle,
           bool secured, bool asynchronous)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            m_Protocol = protocol;
            m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }
        /// <summary>
        /// Combines an explicit scheme with the invocation rule: asynchronousInvocation true wins
        /// over asynchronous, otherwise asynchronous must be true.
        /// </summary>
        public WCFServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle,
          bool secured, bool asynchronous, bool asynchronousInvocation)
           : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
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
                // Collapses doubled slashes, e.g. "/a//b" becomes "/a/b", so joining with the "/"
                // in the format string does not produce an empty path segment.
                string serviceUri = m_ServiceUri.Replace("//", "/");
                // Only one leading slash is removed, because the format string below adds its own
                // separator.
                serviceUri = (serviceUri.StartsWith("/")) ? serviceUri.Remove(0, 1) : serviceUri;
                return string.Format("{0}://{1}:{2}/{3}", m_Protocol, m_IPAddress, m_Port, serviceUri);
            }
        }

        public string IPAddress
        {
            get { return m_IPAddress; }
        }

        public string Port
        {
            get { return m_Port; }
        }
        public string ServiceUri
        {
            get { return m_ServiceUri; }
        }

        /// <summary>
        /// The client receives this value when GetServiceClient creates it, so setting it
        /// afterwards is not passed on to an existing client by this class.
        /// </summary>
        public string ServiceTitle
        {
            get { return m_ServiceTitle; }
            set {
                m_ServiceTitle = value;
            }
        }

        public bool Secured
        {
            get { return m_Secured; }
        }

        /// <summary>
        /// True selects the Begin/End path in every operation, and it is checked before
        /// AsynchronousInvocation.
        /// </summary>
        public bool Asynchronous
        {
            get { return m_Asynchronous; }
        }

        /// <summary>
        /// Consulted only when Asynchronous is false; true selects the client's XxxAsync methods,
        /// whose results return through the client's events.
        /// </summary>
        public bool AsynchronousInvocation
        {
            get { return m_AsynchronousInvocation; }
        }

        /// <summary>
        /// Builds the EndpointAddress on first read and returns the same instance afterwards; in
        /// this class it is read only inside GetServiceClient's lock.
        /// </summary>
        EndpointAddress GetEndpointAddress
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
        /// Chooses a binding from the scheme and Secured: net.tcp gives NetTcpBinding, http or
        /// https gives a basic HTTP binding, and any other scheme falls back to an unconfigured
        /// NetTcpBinding. Virtual so a subclass can return its own binding.
        /// </summary>
        public virtual Binding GetBinding()
        {
            // string.Equals is ordinal and case-sensitive, so "NET.TCP" does not match and falls
            // through to the fallback at the end.
            if (m_Protocol.Equals("net.tcp"))
            {
                if (Secured)
                {
                    return new NetTcpBinding(SecurityMode.Transport)
                    {
                        Namespace = "http://www.cruds-vendor.example/cruds/",
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };
                }
                // Streamed transfer with MaxReceivedMessageSize at int.MaxValue lets large content
                // lists arrive without the default size limit.
                return new NetTcpBinding(SecurityMode.None)
                {
                    Namespace = "http://www.cruds-vendor.example/cruds/",
                    TransferMode = TransferMode.Streamed,
                    MaxReceivedMessageSize = int.MaxValue
                };
            }
            else if (m_Protocol.Equals("http") || m_Protocol.Equals("https"))
            {
                // For the HTTP family, Secured alone picks HTTPS transport security; the scheme
                // being "https" does not by itself choose BasicHttpsBinding.
                if (Secured)
                {
                    return new BasicHttpsBinding(BasicHttpsSecurityMode.Transport)
                    {
                        Security = { Transport = { ClientCredentialType = HttpClientCredentialType.None } },
                        Namespace = "http://www.cruds-vendor.example/cruds/",
                        TextEncoding = Encoding.UTF8,
                        TransferMode = TransferMode.Streamed,
                        MaxReceivedMessageSize = int.MaxValue
                    };
                }
                return new BasicHttpBinding(BasicHttpSecurityMode.None)
                {
                    Namespace = "http://www.cruds-vendor.example/cruds/",
                    TextEncoding = Encoding.UTF8,
                    TransferMode = TransferMode.Streamed,
                    MaxReceivedMessageSize = int.MaxValue
                };
            }
            // Unknown schemes get default settings: buffered transfer, default message size limit
            // and no namespace.
            return new NetTcpBinding(SecurityMode.None);
        }

        /// <summary>
        /// Returns the one shared client, creating and wiring it on the first call; virtual so a
        /// subclass can supply another client.
        /// </summary>
        public virtual WCFServiceClient<T> GetServiceClient()
        {
            // Both the check and the creation happen inside the lock, so concurrent first calls
            // from callers and callbacks create only one client and subscribe its events once.
            lock (m_ServiceClientInstantiationLock)
            {

                if (m_WCFServiceClient == null)
                {
                    // A supplied factory takes priority, its endpoint serving the Begin/End client when
                    // Asynchronous. Only without one is a factory built from GetBinding and the cached endpoint.
                    if (m_ChannelFactory != null)
                    {
                        // When not Asynchronous, the supplied synchronous factory is used directly
                        // for XxxAsync or direct calls.
                        m_WCFServiceClient = Asynchronous
                            ? new WCFServiceClient<T>(new ChannelFactory<IWCFServiceAsync<T>>(m_ChannelFactory.Endpoint.Binding, m_ChannelFactory.Endpoint.Address), ServiceTitle)
                            : new WCFServiceClient<T>(m_ChannelFactory, ServiceTitle);
                    }
                    else if (m_AsyncChannelFactory != null)
                    {
                        // The supplied asynchronous factory is used regardless of the Asynchronous
                        // flag.
                        m_WCFServiceClient = new WCFServiceClient<T>(m_AsyncChannelFactory, ServiceTitle);
                    }
                    else
                    {
                        // With no supplied factory, the contract type follows the mode: the
                        // asynchronous contract for Begin/End, the synchronous one otherwise, both
                        // on GetBinding and the cached endpoint.
                        if (Asynchronous)
                        {
                            ChannelFactory<IWCFServiceAsync<T>> channelFactoryAsync = new ChannelFactory<IWCFServiceAsync<T>>(GetBinding(), GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channelFactoryAsync, ServiceTitle);
                        }
                        else
                        {
                            ChannelFactory<IWCFService<T>> channelFactory = new ChannelFactory<IWCFService<T>>(GetBinding(), GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channelFactory, ServiceTitle);
                        }
                    }

                    // Subscribed only inside the creation block, so each relay handler is attached
                    // once per client; these events carry results of the XxxAsync mode back to the
                    // controller.
                    m_WCFServiceClient.OnMessage += new ObjectParamDelegate(M_ServiceClient_OnMessage);
                    m_WCFServiceClient.OnObject += new AbstractServiceClient<T>.ObjectDelegate(M_ServiceClient_OnObject);
                    m_WCFServiceClient.OnContentObject += new AbstractServiceClient<T>.ContentObjectDelegate(M_ServiceClient_OnContentObject);
                    m_WCFServiceClient.OnContentObjectList += new AbstractServiceClient<T>.ContentObjectListDelegate(M_ServiceClient_OnContentObjectList);
                }
                return m_WCFServiceClient;
            }
        }
        #region MESSAGE REPORT
        /// <summary>
        /// Relays the client's ActionMessage.
        /// </summary>
        private void M_ServiceClient_OnMessage(object parameter)
        {
            // The cast requires the client to raise OnMessage with an ActionMessage; any other
            // type throws InvalidCastException here.
            ReportMessage((ActionMessage)parameter);
        }
        #endregion

        #region OBJECT REPORT
        /// <summary>
        /// Passes an untyped result, such as the outcome of a Method call, on to ReportObject
        /// unchanged.
        /// </summary>
        private void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            ReportObject(contentObject, eventArgs);
        }
        #endregion

        #region CONTENTOBJECT REPORT
        /// <summary>
        /// Passes a single typed result, with the client's event arguments, on to
        /// ReportContentObject.
        /// </summary>
        private void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            ReportContentObject(contentObject, eventArgs);
        }
        #endregion

        #region CONTENTOBJECTLIST REPORT
        /// <summary>
        /// Passes a list result, with the client's event arguments, on to ReportContentObjectList.
        /// </summary>
        private void M_ServiceClient_OnContentObjectList(List<T> contentObjectList, MethodEventArgs eventArgs)
        {
            ReportContentObjectList(contentObjectList, eventArgs);
        }
        #endregion


        #region CRUD METHODS

        #region create
        /// <summary>
        /// Synchronous/asynchronous CREATE methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Create(T contentObject)
        {
            // Asynchronous is tested before AsynchronousInvocation; the constructors never set
            // both true, so at most one of the first two branches applies.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginCreate, Message = "WCFServiceController asynchronously creating content object." });
                // No state object is passed, so CreateCallback does not read AsyncState and
                // reports no request context.
                GetServiceClient().BeginCreate(contentObject, new AsyncCallback(CreateCallback), null);
                // Null here does not mean failure; the created object arrives later through
                // ReportContentObject or ReportExceptionObject from CreateCallback.
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.CreateAsync, Message = "WCFServiceController asynchronously creating content object using local delegates." });
                GetServiceClient().CreateAsync(contentObject);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = "WCFServiceController creating content object." });
                // Only this branch returns the service's result to the caller.
                return GetServiceClient().Create(contentObject);
            }
        }

        /// <summary>
        /// Completes a BeginCreate through the same cached client; a failure in EndCreate is
        /// reported with a null object and the exception message instead of propagating to the
        /// callback's caller.
        /// </summary>
        private void CreateCallback(IAsyncResult asyncResult)
        {
            try
            {
                T result = GetServiceClient().EndCreate(asyncResult);
                ReportContentObject(result, new MethodEventArgs { MethodType = MethodType.CreateCallBack });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.CreateCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        #endregion

        #region read
        /// <summary>
        /// Synchronous/asynchronous READ methods
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override T Read(object id)
        {

            // Read uses the same three-way dispatch as Create; in each branch the message text
            // calls id.ToString(), so a null id throws NullReferenceException before the service
            // is called.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginRead, Message = string.Format("WCFServiceController asynchronously reading {0} content object.", id.ToString()) });
                GetServiceClient().BeginRead(id, new AsyncCallback(ReadCallback), null);
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.ReadAsync, Message = string.Format("WCFServiceController asynchronously reading {0} content object using local delegates.", id.ToString()) });
                GetServiceClient().ReadAsync(id);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = string.Format("WCFServiceController reading {0} content object.", id.ToString()) });
                return GetServiceClient().Read(id);
            }
        }

        /// <summary>
        /// Completes BeginRead and reports the object read, or a ReadCallBack error with the
        /// exception message.
        /// </summary>
        private void ReadCallback(IAsyncResult asyncResult)
        {
            try
            {
                T result = GetServiceClient().EndRead(asyncResult);
                ReportContentObject(result, new MethodEventArgs { MethodType = MethodType.ReadCallBack });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.ReadCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        #endregion

        #region update
        /// <summary>
        /// Synchronous/asynchronous UPDATE methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Update(T contentObject)
        {
            // Dispatches like Create; the asynchronous modes return null and the updated object
            // comes back through UpdateCallback or the client's events.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginUpdate, Message = "WCFServiceController asynchronously updating content object." });
                GetServiceClient().BeginUpdate(contentObject, new AsyncCallback(UpdateCallback), null);
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.UpdateAsync, Message = "WCFServiceController asynchronously updating content object using local delegates." });
                GetServiceClient().UpdateAsync(contentObject);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = "WCFServiceController updating content object." });
                return GetServiceClient().Update(contentObject);
            }
        }

        /// <summary>
        /// Completes BeginUpdate; any exception from EndUpdate, including a service fault, becomes
        /// a reported error rather than a thrown one.
        /// </summary>
        private void UpdateCallback(IAsyncResult asyncResult)
        {
            try
            {
                T result = GetServiceClient().EndUpdate(asyncResult);
                ReportContentObject(result, new MethodEventArgs { MethodType = MethodType.UpdateCallBack });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.UpdateCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Synchronous/asynchronous DELETE methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        public override T Delete(T contentObject)
        {
            // Dispatches like Create and returns the service's result only in the direct branch.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginDelete, Message = "WCFServiceController asynchronously deleting content object." });
                GetServiceClient().BeginDelete(contentObject, new AsyncCallback(DeleteCallback), null);
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.DeleteAsync, Message = "WCFServiceController asynchronously deleting content object using local delegates." });
                GetServiceClient().DeleteAsync(contentObject);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = "WCFServiceController deleting content object." });
                return GetServiceClient().Delete(contentObject);
            }
        }

        /// <summary>
        /// Completes BeginDelete and reports whatever object the service returns for the deletion.
        /// </summary>
        private void DeleteCallback(IAsyncResult asyncResult)
        {
            try
            {
                T result = GetServiceClient().EndDelete(asyncResult);
                ReportContentObject(result, new MethodEventArgs { MethodType = MethodType.DeleteCallBack });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.DeleteCallBack, Exception = true, ExceptionMessage = exception.Message });
            }
        }
        #endregion

        #region LIST
        /// <summary>
        /// Synchronous/asynchronous LIST methods
        /// </summary>
        /// <param name="searchInput"></param>
        /// <returns></returns>
        public override List<T> List(SearchInput searchInput)
        {
            // Same three-way dispatch for a search-driven list; only the Begin/End branch carries
            // the search input through to the callback.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginList, Message = "WCFServiceController asynchronously listing content objects." });
                // The state object carries searchInput so ListCallback can attach it to the
                // reported result and tell apart results of overlapping list requests.
                GetServiceClient().BeginList(searchInput, new AsyncCallback(ListCallback), new MethodStateObject { SearchInput = searchInput });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.ListAsync, Message = "WCFServiceController asynchronously listing content objects using local delegates." });
                GetServiceClient().ListAsync(searchInput);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = "WCFServiceController listing content objects." });
                return GetServiceClient().List(searchInput);
            }
        }

        /// <summary>
        /// Reports the list together with the search input that produced it, on both success and
        /// failure.
        /// </summary>
        private void ListCallback(IAsyncResult asyncResult)
        {
            // Read before the try block so the catch can include the search input in the error
            // report; the cast relies on List always passing a MethodStateObject.
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                List<T> result = GetServiceClient().EndList(asyncResult);
                ReportContentObjectList(result, new MethodEventArgs { SearchInput = methodStateObject.SearchInput, MethodType = MethodType.ListCallBack });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.ListCallBack, SearchInput = methodStateObject.SearchInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }

        #endregion LIST

        #region method
        /// <summary>
        /// Synchronous/asynchronous METHOD methods
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object Method(string target)
        {
            // Invokes a named remote target with no argument; in the asynchronous modes the result
            // arrives through ReportObject.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethod, Message = string.Format("WCFServiceController invoking method {0} asynchronously.", target) });
                // Wraps target in a MethodInput so MethodCallback can report which target the
                // result belongs to.
                GetServiceClient().BeginMethod(target, new AsyncCallback(MethodCallback), new MethodStateObject { MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodAsync, Message = string.Format("WCFServiceController invoking method {0} asynchronously using local delegates.", target) });
                GetServiceClient().MethodAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Method, Message = string.Format("WCFServiceController invoking method {0}.", target) });
                return GetServiceClient().Method(target);
            }
        }

        /// <summary>
        /// Reports the untyped result through ReportObject, not ReportContentObject, because
        /// EndMethod returns object.
        /// </summary>
        private void MethodCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                object result = GetServiceClient().EndMethod(asyncResult);
                ReportObject(result, new MethodEventArgs { MethodType = MethodType.MethodCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.MethodCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODOBJECT methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object MethodObject(object contentObject, string target)
        {
            // Sends an untyped object with a target name; the state object carries the target so
            // the callback can label the result.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodObject, Message = string.Format("WCFServiceController invoking content method {0} asynchronously.", target) });
                GetServiceClient().BeginMethodObject(contentObject, target, new AsyncCallback(MethodObjectCallback), new MethodStateObject { MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodObjectAsync, Message = string.Format("WCFServiceController invoking content method {0} asynchronously using local delegates.", target) });
                GetServiceClient().MethodObjectAsync(contentObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodObject, Message = string.Format("WCFServiceController invoking content method {0}.", target) });
                return GetServiceClient().MethodObject(contentObject, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodObject and reports its untyped result or the error, tagged with the
        /// original target.
        /// </summary>
        private void MethodObjectCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                object contentObject = GetServiceClient().EndMethodObject(asyncResult);
                ReportObject(contentObject, new MethodEventArgs { MethodType = MethodType.MethodObjectCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception)
            {

                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.MethodObjectCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODCONTENT methods
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override T MethodContent(T contentObject, string target)
        {
            // Sends one content object to a named remote target and expects one T back; the
            // asynchronous modes return null.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodContent, Message = "WCFServiceController asynchronously invoke remote target method with content object." });
                GetServiceClient().BeginMethodContent(contentObject, target, new AsyncCallback(MethodContentCallback), new MethodStateObject { MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodContentAsync, Message = "WCFServiceController asynchronously invoke remote target method with content object using local delegates." });
                GetServiceClient().MethodContentAsync(contentObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodContent, Message = "WCFServiceController synchronously invoke remote target method with content object." });
                return GetServiceClient().MethodContent(contentObject, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodContent and reports the typed result with the target taken from the
        /// state object.
        /// </summary>
        private void MethodContentCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;

            try
            {
                T result = GetServiceClient().EndMethodContent(asyncResult);
                ReportContentObject(result, new MethodEventArgs { MethodType = MethodType.MethodContentCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.MethodContentCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODCONTENTLIST methods
        /// </summary>
        /// <param name="contentObjects"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<T> MethodContentList(List<T> contentObjects, string target)
        {
            // Sends a list of content objects to a named target and expects a list back; the
            // asynchronous modes return null.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodContentList, Message = "WCFServiceController asynchronously invoke target method with list of content objects." });
                GetServiceClient().BeginMethodContentList(contentObjects, target, new AsyncCallback(MethodContentListCallback), new MethodStateObject { MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodContentListAsync, Message = "WCFServiceController asynchronously invoke target method with list of content objects using local delegates." });
                GetServiceClient().MethodContentListAsync(contentObjects, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodContentList, Message = "WCFServiceController synchronously invoke target method with list of content objects." });
                return GetServiceClient().MethodContentList(contentObjects, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodContentList and reports the returned list, or the error, with the
        /// original target.
        /// </summary>
        private void MethodContentListCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                List<T> result = GetServiceClient().EndMethodContentList(asyncResult);
                ReportContentObjectList(result, new MethodEventArgs { MethodType = MethodType.MethodContentListCallBack, MethodInput = methodStateObject.MethodInput });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs { MethodType = MethodType.MethodContentListCallBack, MethodInput = methodStateObject.MethodInput, Exception = true, ExceptionMessage = exception.Message });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODSEARCH methods
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override T MethodSearch(SearchInput searchInputObject, string target)
        {
            // Sends search input to a named target that returns a single T; the asynchronous modes
            // return null.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodSearch, Message = "WCFServiceController asynchronously invoke remote target method with search input object." });
                // Both the search input and the target go into the state so the callback can
                // report each of them.
                GetServiceClient().BeginMethodSearch(searchInputObject, target, new AsyncCallback(MethodSearchCallback), new MethodStateObject { SearchInput = searchInputObject, MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearchAsync, Message = "WCFServiceController asynchronously invoke remote target method with search input object using local delegates." });
                GetServiceClient().MethodSearchAsync(searchInputObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearch, Message = "WCFServiceController synchronously invoke remote target method with search input object." });
                return GetServiceClient().MethodSearch(searchInputObject, target);
            }
        }

        /// <summary>
        /// Reports the typed result with both the search input and the target, so a listener can
        /// match it to its request.
        /// </summary>
        private void MethodSearchCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                T result = GetServiceClient().EndMethodSearch(asyncResult);
                ReportContentObject(result, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODSEARCHLIST methods
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<T> MethodSearchList(SearchInput searchInputObject, string target)
        {
            // Like MethodSearch, but the target returns a list, which in Begin/End mode comes back
            // through ReportContentObjectList.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodSearchList, Message = "WCFServiceController asynchronously invoke target method with search input object." });
                GetServiceClient().BeginMethodSearchList(searchInputObject, target, new AsyncCallback(MethodSearchListCallback), new MethodStateObject { SearchInput = searchInputObject, MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearchListAsync, Message = "WCFServiceController asynchronously invoke target method with search input object using local delegates." });
                GetServiceClient().MethodSearchListAsync(searchInputObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearchList, Message = "WCFServiceController synchronously invoke target method with search input object." });
                return GetServiceClient().MethodSearchList(searchInputObject, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodSearchList and reports the list, or the error, with the search
        /// input and target from the state object.
        /// </summary>
        private void MethodSearchListCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                List<T> result = GetServiceClient().EndMethodSearchList(asyncResult);
                ReportContentObjectList(result, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchListCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchListCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }

        /// <summary>
        /// Synchronous/asynchronous METHODSEARCHOBJECT methods
        /// </summary>
        /// <param name="searchInputObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public override object MethodSearchObject(SearchInput searchInputObject, string target)
        {
            // Like MethodSearch, but the target's result is untyped and comes back through
            // ReportObject.
            if (Asynchronous)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.BeginMethodSearchObject, Message = "WCFServiceController asynchronously invoke remote target method with search input object." });
                GetServiceClient().BeginMethodSearchObject(searchInputObject, target, new AsyncCallback(MethodSearchObjectCallback), new MethodStateObject { SearchInput = searchInputObject, MethodInput = new MethodInput { Target = target } });
                return null;
            }
            else if (AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearchObjectAsync, Message = "WCFServiceController asynchronously invoke remote target method with search input object using local delegates." });
                GetServiceClient().MethodSearchObjectAsync(searchInputObject, target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.MethodSearchObject, Message = "WCFServiceController synchronously invoke remote target method with search input object." });
                return GetServiceClient().MethodSearchObject(searchInputObject, target);
            }
        }

        /// <summary>
        /// Completes BeginMethodSearchObject and reports the untyped result, or the error, with the
        /// search input and target.
        /// </summary>
        private void MethodSearchObjectCallback(IAsyncResult asyncResult)
        {
            MethodStateObject methodStateObject = (MethodStateObject)asyncResult.AsyncState;
            try
            {
                object result = GetServiceClient().EndMethodSearchObject(asyncResult);
                ReportObject(result, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchObjectCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                });
            }
            catch (Exception exception)
            {
                ReportExceptionObject(null, new MethodEventArgs
                {
                    MethodType = MethodType.MethodSearchObjectCallBack,
                    SearchInput = methodStateObject.SearchInput,
                    MethodInput = methodStateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = exception.Message
                });
            }
        }
        #endregion

        #endregion CRUD METHODS
    }
}
