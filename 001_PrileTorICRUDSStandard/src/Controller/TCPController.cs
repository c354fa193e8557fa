/*
 * Sends create, read, update, delete, list and named-method calls for T over a WCF net.tcp
 * channel, behind the CRUDController<T> operations. The constructors fix the address, security and
 * sync mode. The binding, endpoint and client are built on first use and then kept. Each operation
 * reports an ActionMessage and then branches on Asynchronous. In sync mode it returns the client's
 * result. In async mode it starts the client's Async call and returns null at once. The result
 * then arrives later through the client's events, which TCPServiceController forwards to the base
 * Report methods.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO;

namespace PrileTor.ICRUDS.Standard.Controller
{
    public class TCPController<T> : CRUDController<T> where T : class
    {
        /// <summary>
        /// These defaults are always replaced, because every constructor assigns all address
        /// fields.
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "8080";
        private string m_ServiceName = "service1";
        private string m_ServiceTitle = string.Empty;
        private bool m_Secured = false;
        private bool m_Asynchronous = false;


        /// <summary>
        /// Created once by TCPServiceClient and reused by every later operation on this controller.
        /// </summary>
        private ServiceClient<T> m_ServiceClient = null;

        /// <summary>
        /// Built on first use by GetTcpBinding, so the Secured value at that moment is fixed for
        /// this controller.
        /// </summary>
        private NetTcpBinding m_NetTcpBinding = null;

        /// <summary>
        /// Built on first use by GetEndpointAddress from ServiceBaseAddress.
        /// </summary>
        private EndpointAddress m_EndpointAddress = null;


        private string BaseAddress
        {
            get { return string.Format("net.tcp://{0}:{1}/", m_IPAddress, m_Port); }
        }

        private string ServiceBaseAddress
        {
            get { return string.Format("net.tcp://{0}:{1}/{2}", m_IPAddress, m_Port, m_ServiceName); }
        }

        public string IPAddress
        {
            get { return m_IPAddress; }
        }

        public string Port
        {
            get { return m_Port; }
        }

        public string ServiceName
        {
            get { return m_ServiceName; }
        }

        /// <summary>
        /// Read only once, when TCPServiceClient builds the client, so setting it after the first
        /// operation does not reach the existing client.
        /// </summary>
        public string ServiceTitle
        {
            get { return m_ServiceTitle; }
            set { m_ServiceTitle = value; }
        }

        public bool Secured
        {
            get { return m_Secured; }
        }

        /// <summary>
        /// Chooses between blocking calls that return results and fire-and-forget calls whose
        /// results come back through events.
        /// </summary>
        public bool Asynchronous
        {
            get { return m_Asynchronous; }
        }

        /// <summary>
        /// Both branches use streamed transfer; Secured only switches between transport-level
        /// security and none.
        /// </summary>
        private NetTcpBinding GetTcpBinding
        {
            get
            {
                if (m_NetTcpBinding == null)
                {
                    if (Secured)
                    {
                        m_NetTcpBinding = new NetTcpBinding(SecurityMode.Transport) { TransferMode = TransferMode.Streamed };
                    }
                    else
                    {
                        m_NetTcpBinding = new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.Streamed };
                    }
                }
                return m_NetTcpBinding;
            }
        }

        /// <summary>
        /// Cached like the binding, so the address fields, which have no setters, are read only
        /// once.
        /// </summary>
        private EndpointAddress GetEndpointAddress
        {
            get
            {
                if (m_EndpointAddress == null)
                {
                    m_EndpointAddress = new EndpointAddress(ServiceBaseAddress);
                }
                return m_EndpointAddress;
            }
        }

        /// <summary>
        /// Leaves m_Asynchronous at false, so controllers built through this overload run every
        /// operation synchronously.
        /// </summary>
        public TCPController(string ipAddress, string port, string serviceName, string serviceTitle = "", bool secured = false)
        {
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceName = serviceName;
            m_Secured = secured;
            m_ServiceTitle = serviceTitle;
        }

        /// <summary>
        /// Chains to the first constructor for the shared fields, then stores the async flag.
        /// </summary>
        public TCPController(string ipAddress, string port, string serviceName, string serviceTitle = "", bool secured = false, bool asynchronous = false) : this(ipAddress, port, serviceName, serviceTitle, secured)
        {
            m_Asynchronous = asynchronous;
        }

        /// <summary>
        /// Pairs the lazily built binding and endpoint in a ChannelFactory, then subscribes the
        /// four forwarding handlers. Subscribing happens only inside the null check, so each
        /// handler is attached once and events are not reported twice.
        /// </summary>
        public virtual ServiceClient<T> TCPServiceClient()
        {
            if (m_ServiceClient == null)
            {
                ChannelFactory<IService<T>> channelFactory = new ChannelFactory<IService<T>>(this.GetTcpBinding, this.GetEndpointAddress);
                m_ServiceClient = new ServiceClient<T>(channelFactory, this.ServiceTitle);
                // The handlers below only pass each event on to the matching CRUDController<T>
                // report method. This keeps async results on the same reporting path as controller
                // messages.
                m_ServiceClient.OnMessage += new ObjectParamDelegate(M_ServiceClient_OnMessage);
                m_ServiceClient.OnObject += new AbstractServiceClient<T>.ObjectDelegate(M_ServiceClient_OnObject);
                m_ServiceClient.OnContentObject += new AbstractServiceClient<T>.ContentObjectDelegate(M_ServiceClient_OnContentObject);
                m_ServiceClient.OnContentObjectList += new AbstractServiceClient<T>.ContentObjectListDelegate(M_ServiceClient_OnContentObjectList);
            }
            return m_ServiceClient;
        }

        /// <summary>
        /// The client must raise OnMessage with an ActionMessage; any other object makes this cast
        /// throw.
        /// </summary>
        private void M_ServiceClient_OnMessage(object parameter)
        {
            this.ReportMessage((ActionMessage)parameter);
        }

        private void M_ServiceClient_OnObject(object contentObject, MethodEventArgs eventArgs)
        {
            this.ReportObject(contentObject, eventArgs);
        }

        private void M_ServiceClient_OnContentObjectList(System.Collections.Generic.List<T> contentObjectList, MethodEventArgs eventArgs)
        {
            this.ReportContentObjectList(contentObjectList, eventArgs);
        }

        private void M_ServiceClient_OnContentObject(T contentObject, MethodEventArgs eventArgs)
        {
            this.ReportContentObject(contentObject, eventArgs);
        }


        /// <summary>
        /// In async mode the created object is not available here, so callers get default(T), which
        /// is null for this class-constrained T, and must wait for the content-object event
        /// instead.
        /// </summary>
        public override T Create(T contentObject)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "TCPController asynchronously creating content object." });
                this.TCPServiceClient().CreateAsync(contentObject);
                return default(T);
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "TCPController creating content object." });
                return this.TCPServiceClient().Create(contentObject);
            }
        }

        /// <summary>
        /// id must not be null, because both branches call id.ToString() to build the message
        /// before any service call.
        /// </summary>
        public override T Read(object id)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = string.Format("TCPController asynchronously reading {0} content object.", id.ToString()) });
                this.TCPServiceClient().ReadAsync(id);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = string.Format("TCPController reading {0} content object.", id.ToString()) });
                return this.TCPServiceClient().Read(id);
            }
        }

        public override T Update(T contentObject)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "TCPController asynchronously updating content object." });
                this.TCPServiceClient().UpdateAsync(contentObject);
                return default(T);
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "TCPController updating content object." });
                return this.TCPServiceClient().Update(contentObject);
            }
        }

        public override T Delete(T contentObject)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "TCPController asynchronously deleting content object." });
                this.TCPServiceClient().DeleteAsync(contentObject);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "TCPController deleting content object." });
                return this.TCPServiceClient().Delete(contentObject);
            }
        }

        /// <summary>
        /// Null in async mode means the list is still pending; it will arrive through
        /// OnContentObjectList.
        /// </summary>
        public override System.Collections.Generic.List<T> List(SearchInput searchInput)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "TCPController asynchronously listing content objects." });
                this.TCPServiceClient().ListAsync(searchInput);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "TCPController listing content objects." });
                return this.TCPServiceClient().List(searchInput);
            }
        }

        /// <summary>
        /// target is passed unchanged to the service, which decides what it names; in async mode
        /// the result comes back through OnObject rather than the return value.
        /// </summary>
        public override object Method(string target)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("TCPController invoking method {0} asynchronously.", target) });
                this.TCPServiceClient().MethodAsync(target);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("TCPController invoking method {0}.", target) });
                return this.TCPServiceClient().Method(target);
            }
        }

        public override object MethodObject(object contentObject, string target)
        {
            if (Asynchronous)
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("TCPController invoking content method {0} asynchronously.", target) });
                this.TCPServiceClient().MethodObjectAsync(contentObject, target);
                return null;
            }
            else
            {
                this.ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("TCPController invoking content method {0}.", target) });
                return this.TCPServiceClient().MethodObject(contentObject, target);
            }
        }
    }
}
