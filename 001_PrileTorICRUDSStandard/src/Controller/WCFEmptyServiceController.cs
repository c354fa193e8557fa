/*
 * Adapts a generic CRUD controller to a WCF service. Each operation (Create, Read, Update, Delete,
 * List and the three target-method calls) is forwarded to one lazily built WCFServiceClient, and
 * its outcome is pushed to listeners through the base class's Report methods. The constructors fix
 * the endpoint, either from address parts or from a supplied ChannelFactory, and they also fix the
 * call mode. GetServiceClient then builds the binding, the endpoint address and the client on
 * first use, and wires the client's events to the same Report methods. Every operation checks
 * Asynchronous first, then AsynchronousInvocation, and otherwise makes a blocking call; in the
 * first two modes it returns null at once and the result arrives later through a callback or a
 * client event.
 */
using System.ServiceModel;
using PrileTor.ICRUDS.Standard.Controller;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// The class constraint on T is what lets the operations below return null in their
    /// non-blocking branches while the real result is still pending.
    /// </summary>
    public class WCFEmptyServiceController<T> : WCFEmptyCRUDController<T> where T : class
    {
        # region Declarations

        /// <summary>
        /// Protocol, host, port and path are joined by BaseAddress and ServiceAddress. The protocol
        /// also picks the binding in GetBinding, and it keeps this net.tcp default unless a
        /// protocol constructor or a channel factory's URI scheme replaces it.
        /// </summary>
        private string m_Protocol = "net.tcp";
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "8080";
        private string m_ServiceUri = "service1";
        private string m_ServiceTitle = string.Empty;
        /// <summary>
        /// Read only by GetBinding. The channel-factory constructors never set it, so it stays
        /// false there.
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Starts true, so the five-argument constructor, which never touches it, leaves the
        /// controller in the Begin/End mode.
        /// </summary>
        private bool m_Asynchronous = true;
        /// <summary>
        /// When a constructor sets this to true it also forces Asynchronous to false. The
        /// operations then take their second branch and call the client's ...Async methods instead
        /// of Begin/End pairs.
        /// </summary>
        private bool m_AsynchronousInvocation = false;
        /// <summary>
        /// Supplied factories. GetServiceClient prefers this synchronous-contract one, then the
        /// asynchronous one, and builds its own factory only when both are null.
        /// </summary>
        private ChannelFactory<IWCFEmptyService<T>> m_ChannelFactory = null;
        private ChannelFactory<IWCFEmptyServiceAsync<T>> m_AsyncChannelFactory = null;
        /// <summary>
        /// Created once by GetServiceClient and then reused by every operation and callback. The
        /// callbacks call End on whatever GetServiceClient returns, which is the same instance
        /// whose Begin method started the call.
        /// </summary>
        private WCFServiceClient<T> m_WCFServiceClient = null;
        /// <summary>
        /// Built from ServiceAddress on first read and reused afterwards.
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;
        /// <summary>
        /// Guards the lazy creation of m_WCFServiceClient, so concurrent first calls build and wire
        /// only one client.
        /// </summary>
        private readonly object m_ServiceClientInstantiationLock = new object();

        # endregion Declarations

        # region Constructors

        /// <summary>
        /// Base for the address-part overloads: it keeps the net.tcp default protocol, leaves
        /// Asynchronous true and AsynchronousInvocation false. Used alone it therefore selects the
        /// Begin/End mode. No argument is checked; a null serviceUri only fails later, when
        /// ServiceAddress calls Replace on it.
        /// </summary>
        public WCFEmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured)
        {
            this.m_IPAddress = ipAddress;
            this.m_Port = port;
            this.m_ServiceUri = serviceUri;
            this.m_Secured = secured;
            this.m_ServiceTitle = serviceTitle;
        }

        /// <summary>
        /// Synchronous and Asynchronous don't mean the same here. It is a matter of blocking UI thread or not (characteristic of client).
        ///     Asynchronous does not block the UI thread, use WCF client delegates and Investigate dedicated Client proxy property: synchronous methods.
        ///     Synchronous does block the UI thread, use WCF client callbacks nad investigate proxy configuration (client): asynchronous methods.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <param name="serviceUri"></param>
        /// <param name="secured"></param>
        /// <param name="asynchronous"></param>
        public WCFEmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            // The flag is stored before the check, but a false value throws, so no instance in the
            // blocking mode comes out of this overload.
            this.m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        public WCFEmptyServiceController(ChannelFactory<IWCFEmptyServiceAsync<T>> channelFactory, string serviceTitle, bool asynchronous)
        {
            this.m_AsyncChannelFactory = channelFactory;
            this.m_ServiceTitle = serviceTitle;
            this.m_Asynchronous = asynchronous;
            // Uri.Scheme is returned in lower case, which matches the case-sensitive protocol
            // comparisons in GetBinding.
            this.m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            this.m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            this.m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            this.m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
            // The check runs after every field is assigned, so a false flag still ends in an
            // exception rather than a usable controller.
            if (!asynchronous)
            {
                throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// asynchronousInvocation takes precedence. When it is true the asynchronous argument is
        /// ignored and nothing is thrown; only with this flag set do the constructors produce an
        /// instance whose Asynchronous is false.
        /// </summary>
        public WCFEmptyServiceController(string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous, bool asynchronousInvocation)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_AsynchronousInvocation = asynchronousInvocation;
            if (asynchronousInvocation)
            {
                m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        /// <summary>
        /// Synchronous-contract factory variant. The client is built from this factory in both
        /// modes; with asynchronousInvocation false, asynchronous must still be true or the
        /// constructor throws.
        /// </summary>
        public WCFEmptyServiceController(ChannelFactory<IWCFEmptyService<T>> channelFactory, string serviceTitle, bool asynchronous, bool asynchronousInvocation)
        {
            this.m_ChannelFactory = channelFactory;
            this.m_ServiceTitle = serviceTitle;
            this.m_AsynchronousInvocation = asynchronousInvocation;
            this.m_Protocol = channelFactory.Endpoint.Address.Uri.Scheme;
            this.m_IPAddress = channelFactory.Endpoint.Address.Uri.DnsSafeHost;
            this.m_Port = channelFactory.Endpoint.Address.Uri.Port.ToString();
            this.m_ServiceUri = channelFactory.Endpoint.Address.Uri.PathAndQuery;
            // Same precedence as in the address-part overload: local-delegate mode switches the
            // Begin/End mode off.
            if (asynchronousInvocation)
            {
                m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        /// <summary>
        /// Same as the six-argument overload, but it replaces the net.tcp default protocol, which
        /// also changes the binding that GetBinding chooses.
        /// </summary>
        public WCFEmptyServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_Protocol = protocol;
            this.m_Asynchronous = asynchronous;
            if (!asynchronous)
            {
                throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
            }
        }

        /// <summary>
        /// Combines a custom protocol with the local-delegate precedence rule of the seven-argument
        /// overload.
        /// </summary>
        public WCFEmptyServiceController(string protocol, string ipAddress, string port, string serviceUri, string serviceTitle, bool secured, bool asynchronous, bool asynchronousInvocation)
            : this(ipAddress, port, serviceUri, serviceTitle, secured)
        {
            this.m_Protocol = protocol;
            this.m_AsynchronousInvocation = asynchronousInvocation;
            if (asynchronousInvocation)
            {
                this.m_Asynchronous = false;
            }
            else
            {
                this.m_Asynchronous = asynchronous;
                if (!asynchronous)
                {
                    throw new System.Exception("Synchronous communication is not supported in CRUDView ViewModel PrileTor CRUD2CRUD implementation.");
                }
            }
        }

        # endregion Constructors

        # region Service  Client Properties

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
                string relativeServiceUri = m_ServiceUri;
                // One pass of Replace collapses doubled slashes, so a//b becomes a/b before
                // joining.
                relativeServiceUri = relativeServiceUri.Replace("//", "/");
                // Drops a single leading slash so the join below has exactly one separator. Paths
                // taken from a factory's PathAndQuery start with a slash, so /svc becomes svc
                // here.
                relativeServiceUri = relativeServiceUri.StartsWith("/") ? relativeServiceUri.Remove(0, 1) : relativeServiceUri;
                return string.Format("{0}://{1}:{2}/{3}", m_Protocol, m_IPAddress, m_Port, relativeServiceUri);
            }
        }

        public string IPAddress
        {
            get
            {
                return this.m_IPAddress;
            }
        }

        public string Port
        {
            get
            {
                return this.m_Port;
            }
        }

        public string ServiceUri
        {
            get
            {
                return this.m_ServiceUri;
            }
        }

        /// <summary>
        /// The only settable property. GetServiceClient reads it just once, when it first creates
        /// the client.
        /// </summary>
        public string ServiceTitle
        {
            get
            {
                return this.m_ServiceTitle;
            }
            set
            {
                this.m_ServiceTitle = value;
            }
        }

        public bool Secured
        {
            get
            {
                return this.m_Secured;
            }
        }

        /// <summary>
        /// True selects the Begin/End branch in every operation.
        /// </summary>
        public bool Asynchronous
        {
            get
            {
                return this.m_Asynchronous;
            }
        }

        /// <summary>
        /// Consulted by the operations only when Asynchronous is false.
        /// </summary>
        public bool AsynchronousInvocation
        {
            get
            {
                return this.m_AsynchronousInvocation;
            }
        }

        # endregion Service  Client Properties

        # region Binding and Endpoint Creation methods

        /// <summary>
        /// Read only inside GetServiceClient's lock, so this lazy build also runs under that lock.
        /// </summary>
        private EndpointAddress GetEndpointAddress
        {
            get
            {
                if (this.m_EndpointAddress == null)
                {
                    this.m_EndpointAddress = new EndpointAddress(ServiceAddress);
                }
                return this.m_EndpointAddress;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can return another binding. GetServiceClient calls it only when
        /// no factory was supplied to a constructor.
        /// </summary>
        public virtual System.ServiceModel.Channels.Binding GetBinding()
        {
            // Case-sensitive match. net.tcp uses transport security when Secured is true and none
            // otherwise. Both cases stream messages and raise the receive limit to int.MaxValue
            // bytes.
            if (this.m_Protocol.Equals("net.tcp"))
            {
                if (Secured)
                {
                    NetTcpBinding netTcpSecuredBinding = new NetTcpBinding(SecurityMode.Transport);
                    netTcpSecuredBinding.Namespace = "http://www.vendor.example/cruds/";
                    netTcpSecuredBinding.TransferMode = TransferMode.Streamed;
                    netTcpSecuredBinding.MaxReceivedMessageSize = int.MaxValue;
                    return netTcpSecuredBinding;
                }
                else
                {
                    NetTcpBinding netTcpBinding = new NetTcpBinding(SecurityMode.None);
                    netTcpBinding.Namespace = "http://www.vendor.example/cruds/";
                    netTcpBinding.TransferMode = TransferMode.Streamed;
                    netTcpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return netTcpBinding;
                }
            }
            else if (this.m_Protocol.Equals("http") || this.m_Protocol.Equals("https"))
            {
                if (Secured)
                {
                    BasicHttpsBinding basicHttpSecuredBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
                    basicHttpSecuredBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    basicHttpSecuredBinding.Namespace = "http://www.vendor.example/cruds/";
                    basicHttpSecuredBinding.TextEncoding = System.Text.Encoding.UTF8;
                    basicHttpSecuredBinding.TransferMode = TransferMode.Streamed;
                    basicHttpSecuredBinding.MaxReceivedMessageSize = int.MaxValue;
                    return basicHttpSecuredBinding;
                }
                else
                {
                    BasicHttpBinding basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    basicHttpBinding.Namespace = "http://www.vendor.example/cruds/";
                    basicHttpBinding.TextEncoding = System.Text.Encoding.UTF8;
                    basicHttpBinding.TransferMode = TransferMode.Streamed;
                    basicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
                    return basicHttpBinding;
                }
            }
            else
            {
                // Any other protocol string gets a plain unsecured NetTcpBinding with default
                // namespace, transfer mode and size limit, while the endpoint address still
                // carries the unmatched scheme.
                return new NetTcpBinding(SecurityMode.None);
            }
        }

        /// <summary>
        /// Builds the client under the lock on first call and returns the cached instance
        /// afterwards. The four event subscriptions sit inside the null check, so each handler is
        /// attached exactly once per client.
        /// </summary>
        public virtual WCFServiceClient<T> GetServiceClient()
        {
            lock (this.m_ServiceClientInstantiationLock)
            {
                if (m_WCFServiceClient == null)
                {
                    // A supplied factory wins over the mode flags, so its contract type decides
                    // which client constructor runs.
                    if (this.m_ChannelFactory != null)
                    {
                        m_WCFServiceClient = new WCFServiceClient<T>(this.m_ChannelFactory, this.ServiceTitle);
                    }
                    else if (this.m_AsyncChannelFactory != null)
                    {
                        m_WCFServiceClient = new WCFServiceClient<T>(this.m_AsyncChannelFactory, this.ServiceTitle);
                    }
                    else
                    {
                        // With no factory supplied, the contract follows the mode: Begin/End mode
                        // builds the asynchronous contract, and local-delegate mode uses the
                        // synchronous one.
                        if (this.Asynchronous)
                        {
                            ChannelFactory<IWCFEmptyServiceAsync<T>> channelFactory = new ChannelFactory<IWCFEmptyServiceAsync<T>>(this.GetBinding(), this.GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channelFactory, this.ServiceTitle);
                        }
                        else
                        {
                            ChannelFactory<IWCFEmptyService<T>> channelFactory = new ChannelFactory<IWCFEmptyService<T>>(this.GetBinding(), this.GetEndpointAddress);
                            m_WCFServiceClient = new WCFServiceClient<T>(channelFactory, this.ServiceTitle);
                        }
                    }
                    // Whatever the client raises through these events is passed on to the base
                    // class's Report methods, the same outlet the Begin/End callbacks below use.
                    this.m_WCFServiceClient.OnMessage += new ObjectParamDelegate(this.M_ServiceClient_OnMessage);
                    this.m_WCFServiceClient.OnObject += new WCFServiceClient<T>.ObjectDelegate(this.M_ServiceClient_OnObject);
                    this.m_WCFServiceClient.OnContentObject += new WCFServiceClient<T>.ContentObjectDelegate(this.M_ServiceClient_OnContentObject);
                    this.m_WCFServiceClient.OnContentObjectList += new WCFServiceClient<T>.ContentObjectListDelegate(this.M_ServiceClient_OnContentObjectList);
                }
            }
            // The field is never reset, so once it is set every caller gets the same client.
            return this.m_WCFServiceClient;
        }

        /// <summary>
        /// parameter.ToString() throws if the client raises OnMessage with a null argument.
        /// </summary>
        private void M_ServiceClient_OnMessage(object parameter)
        {
            this.ReportMessage(new ActionMessage()
            {
                Message = parameter.ToString()
            });
        }

        private void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            this.ReportObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            this.ReportContentObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObjectList(System.Collections.Generic.List<T> contentObjectList, MethodEventArgs eventArgs)
        {
            this.ReportContentObjectList(contentObjectList, eventArgs);
        }

        # endregion Binding and Endpoint Creation methods

        # region Service Operation Proxies

        /// <summary>
        /// Both non-blocking branches return null at once and the created object is only delivered
        /// later through the report events, so a null here does not mean failure. The start
        /// message's MethodType lets listeners tell which path was taken.
        /// </summary>
        public override T Create()
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyCreate,
                    Message = "WCFEmptyServiceController asynchronously creating content object."
                });
                // No state object is passed; CreateCallback needs none because its report carries
                // only the MethodType.
                GetServiceClient().BeginEmptyCreate(new System.AsyncCallback(CreateCallback), null);
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyCreateAsync,
                    Message = "WCFEmptyServiceController asynchronously creating content object using local delegates."
                });

                GetServiceClient().CreateAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyCreate,
                    Message = "WCFEmptyServiceController creating content object."
                });

                // Blocking branch, reached only when both flags are false. Exceptions from the
                // client propagate to the caller here, unlike in the callback paths.
                return GetServiceClient().Create();
            }
        }

        /// <summary>
        /// Runs when the Begin call completes, possibly on a thread other than the caller's.
        /// EndEmptyCreate rethrows any service or transport error, which is caught and reported
        /// with a null object and ex.Message instead of propagating.
        /// </summary>
        private void CreateCallback(System.IAsyncResult asyncResult)
        {
            try
            {
                T contentObject = GetServiceClient().EndEmptyCreate(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyCreateCallBack
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyCreateCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Same three-way dispatch as Create; a non-null return comes only from the blocking
        /// branch.
        /// </summary>
        public override T Read()
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyRead,
                    Message = "WCFEmptyServiceController asynchronously reading content object."
                });
                GetServiceClient().BeginEmptyRead(new System.AsyncCallback(ReadCallback), null);
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyReadAsync,
                    Message = "WCFEmptyServiceController asynchronously reading content object using local delegates."
                });

                GetServiceClient().ReadAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyRead,
                    Message = "WCFEmptyServiceController reading content object."
                });

                return GetServiceClient().Read();
            }
        }

        /// <summary>
        /// Completes the BeginEmptyRead call and reports the object under EmptyReadCallBack, or a
        /// null object with the error message.
        /// </summary>
        private void ReadCallback(System.IAsyncResult asyncResult)
        {
            try
            {
                T contentObject = GetServiceClient().EndEmptyRead(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyReadCallBack
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyReadCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Same three-way dispatch as Create. No object is passed to the client, so what gets
        /// updated is decided on the service side.
        /// </summary>
        public override T Update()
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyUpdate,
                    Message = "WCFEmptyServiceController asynchronously updating content object."
                });
                GetServiceClient().BeginEmptyUpdate(new System.AsyncCallback(UpdateCallback), null);
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyUpdateAsync,
                    Message = "WCFEmptyServiceController asynchronously updating content object using local delegates."
                });

                GetServiceClient().UpdateAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyUpdate,
                    Message = "WCFEmptyServiceController updating content object."
                });

                return GetServiceClient().Update();
            }
        }

        /// <summary>
        /// Completes BeginEmptyUpdate and reports the returned object, or the caught error, under
        /// EmptyUpdateCallBack.
        /// </summary>
        private void UpdateCallback(System.IAsyncResult asyncResult)
        {
            try
            {
                T contentObject = GetServiceClient().EndEmptyUpdate(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyUpdateCallBack
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyUpdateCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Same three-way dispatch as Create; the deleted object comes back only in the blocking
        /// branch or through the callback.
        /// </summary>
        public override T Delete()
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyDelete,
                    Message = "WCFEmptyServiceController asynchronously deleting content object."
                });
                GetServiceClient().BeginEmptyDelete(new System.AsyncCallback(DeleteCallback), null);
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyDeleteAsync,
                    Message = "WCFEmptyServiceController asynchronously deleting content object using local delegates."
                });

                GetServiceClient().DeleteAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyDelete,
                    Message = "WCFEmptyServiceController deleting content object."
                });

                return GetServiceClient().Delete();
            }
        }

        /// <summary>
        /// Completes BeginEmptyDelete and reports the returned object, or the caught error, under
        /// EmptyDeleteCallBack.
        /// </summary>
        private void DeleteCallback(System.IAsyncResult asyncResult)
        {
            try
            {
                T contentObject = GetServiceClient().EndEmptyDelete(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyDeleteCallBack
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyDeleteCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Passes an empty MethodStateObject as state, unlike the single-object operations, which
        /// pass null.
        /// </summary>
        public override System.Collections.Generic.List<T> List()
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyList,
                    Message = "WCFEmptyServiceController asynchronously listing content objects."
                });
                GetServiceClient().BeginEmptyList(new System.AsyncCallback(ListCallback), new MethodStateObject());
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyListAsync,
                    Message = "WCFEmptyServiceController asynchronously listing content objects using local delegates."
                });

                GetServiceClient().ListAsync();
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyList,
                    Message = "WCFEmptyServiceController listing content objects."
                });

                return GetServiceClient().List();
            }
        }

        /// <summary>
        /// The list arrives whole and is reported through ReportContentObjectList. On failure a
        /// null object and the message go out under EmptyListCallBack.
        /// </summary>
        private void ListCallback(System.IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)(asyncResult.AsyncState);
            try
            {
                var contentList = GetServiceClient().EndEmptyList(asyncResult);
                ReportContentObjectList(contentList, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyListCallBack
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyListCallBack,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// target names the remote method. In Begin/End mode it is packed into the state object so
        /// MethodCallback can attach it to the report, which lets listeners match a result to its
        /// request when several calls are in flight.
        /// </summary>
        public override object EmptyMethod(string target)
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyMethod,
                    Message = string.Format("WCFEmptyServiceController invoking method {0} asynchronously.", target)
                });
                GetServiceClient().BeginEmptyMethod(target,
                    new System.AsyncCallback(MethodCallback),
                    new MethodStateObject()
                    {
                        MethodInput = new MethodInput()
                        {
                            Target = target
                        }
                    });
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethodAsync,
                    Message = string.Format("WCFEmptyServiceController invoking method {0} asynchronously using local delegates.", target)
                });

                GetServiceClient().EmptyMethodAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethod,
                    Message = string.Format("WCFEmptyServiceController invoking method {0}.", target)
                });

                return GetServiceClient().EmptyMethod(target);
            }
        }

        private void MethodCallback(System.IAsyncResult asyncResult)
        {
            // Cast outside the try block, so the echoed MethodInput is available to both the
            // success report and the error report.
            MethodStateObject stateObject = (MethodStateObject)(asyncResult.AsyncState);
            try
            {
                var result = GetServiceClient().EndEmptyMethod(asyncResult);
                // The result is untyped here, so it goes through ReportObject rather than
                // ReportContentObject.
                ReportObject(result, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodCallBack,
                    MethodInput = stateObject.MethodInput
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodCallBack,
                    MethodInput = stateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Like EmptyMethod, but the remote call yields a T, so the callback reports it as a
        /// content object.
        /// </summary>
        public override T MethodContent(string target)
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyMethodContent,
                    Message = "WCFEmptyServiceController asynchronously invoke remote target method with content object."
                });

                GetServiceClient().BeginEmptyMethodContent(target,
                    new System.AsyncCallback(MethodContentCallback),
                    new MethodStateObject()
                    {
                        MethodInput = new MethodInput()
                        {
                            Target = target
                        }
                    });
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethodContentAsync,
                    Message = "WCFEmptyServiceController asynchronously invoke remote target method with content object using local delegates."
                });

                GetServiceClient().MethodContentAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethodContent,
                    Message = "WCFEmptyServiceController synchronously invoke remote target method with content object."
                });

                return GetServiceClient().MethodContent(target);
            }
        }

        /// <summary>
        /// Completes BeginEmptyMethodContent and reports the T together with the echoed target, so
        /// listeners know which method produced it.
        /// </summary>
        private void MethodContentCallback(System.IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)(asyncResult.AsyncState);
            try
            {
                T contentObject = GetServiceClient().EndEmptyMethodContent(asyncResult);
                ReportContentObject(contentObject, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodContentCallBack,
                    MethodInput = stateObject.MethodInput
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodContentCallBack,
                    MethodInput = stateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// List-returning counterpart of MethodContent; the target travels in the state object the
        /// same way.
        /// </summary>
        public override System.Collections.Generic.List<T> MethodContentList(string target)
        {
            if (this.Asynchronous)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.BeginEmptyMethodContentList,
                    Message = "WCFEmptyServiceController asynchronously invoke target method with list of content objects."
                });

                GetServiceClient().BeginEmptyMethodContentList(target,
                        new System.AsyncCallback(MethodContentListCallback),
                        new MethodStateObject()
                        {
                            MethodInput = new MethodInput()
                            {
                                Target = target
                            }
                        });
                return null;
            }
            else if (this.AsynchronousInvocation)
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethodContentListAsync,
                    Message = "WCFEmptyServiceController asynchronously invoke target method with list of content objects using local delegates."
                });

                GetServiceClient().MethodContentListAsync(target);
                return null;
            }
            else
            {
                ReportMessage(new ActionMessage()
                {
                    MethodType = MethodType.EmptyMethodContentList,
                    Message = "WCFEmptyServiceController synchronously invoke target method with list of content objects."
                });

                return GetServiceClient().MethodContentList(target);
            }
        }

        /// <summary>
        /// Reports the returned list with the echoed target. On failure the report carries a null
        /// object, the target and ex.Message.
        /// </summary>
        private void MethodContentListCallback(System.IAsyncResult asyncResult)
        {
            MethodStateObject stateObject = (MethodStateObject)(asyncResult.AsyncState);
            try
            {
                var resultList = GetServiceClient().EndEmptyMethodContentList(asyncResult);
                ReportContentObjectList(resultList, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodContentListCallBack,
                    MethodInput = stateObject.MethodInput
                });
            }
            catch (System.Exception ex)
            {
                ReportExceptionObject(null, new MethodEventArgs()
                {
                    MethodType = MethodType.EmptyMethodContentListCallBack,
                    MethodInput = stateObject.MethodInput,
                    Exception = true,
                    ExceptionMessage = ex.Message
                });
            }
        }
        
        # endregion Service Operation Proxies
    }
}
