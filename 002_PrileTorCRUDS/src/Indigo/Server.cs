using System;
using System.Collections;
using System.Net.Security;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;

namespace PrileTor.CRUDS.Indigo
{
    /// <summary>
    /// Receives every status line written by Server, both progress and failure text.
    /// </summary>
    public delegate void MessageReporting(string message);
    /// <summary>
    /// Publishes WCF services and tracks the open hosts by upper-cased service name. A lock guards
    /// the table, so starts and stops are serialized.
    /// </summary>
    public abstract class Server
    {
        public event MessageReporting OnMessageReporting = null;

        #region Members
        private object m_HostServiceLock = new object();
        /// <summary>
        /// Created on first use through HostedServices; always read it through that property.
        /// </summary>
        private Hashtable m_HostedServices = null;
        #endregion

        public Server()
        {
        }

        #region Properties
        private Hashtable HostedServices
        {
            get
            {
                // This lazy creation is not locked itself, but StartService and StopService only
                // reach it inside m_HostServiceLock.
                if (m_HostedServices == null)
                    m_HostedServices = new Hashtable();
                return m_HostedServices;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Calls the method that logs a message.
        /// </summary>
        /// <param name="message">Value of type string. Message to log.</param>
        public void ReportMessage(string message)
        {
            // Does nothing when no handler is attached, so failures caught in StartService and
            // StopService then leave no trace.
            if (OnMessageReporting != null)
                OnMessageReporting(message);
        }
        /// <summary>
        /// Gets the service address. If protocol starts with custom. it defines the protocol based on the last element in protocol (custom.protocol).
        /// </summary>
        /// <param name="protocol">Valid protocols are net.tcp, net.pipe, http, http.basic, https, https.basic</param>
        /// <param name="ip">The ip address where the service will be hosted.</param>
        /// <param name="port">The port to be used. If protocol is net.pipe, the port is ignored.</param>
        /// <param name="security">Enables a secure configuration. That is, http becomes https.</param>
        /// <returns>Fully qualified address</returns>
        public string GetAddress(string protocol, string ip = "127.0.0.1", string port = "pipe", bool security = false)
        {
            // Only the exact text net.pipe uses the pipe form. Any other value, custom ones
            // included, gets the host:port form.
            if (protocol.Equals(Uri.UriSchemeNetPipe))
                return GetPIPEServiceAddress(protocol, ip, port);
            else
                return GetServiceAddress(protocol, ip, port, security);
        }

        /// <summary>
        /// Gets the TCP service address. If protocol starts with custom. it defines the protocol based on the last element in protocol (custom.protocol).
        /// </summary>
        /// <param name="protocol">Valid protocols are net.tcp, http, http.basic, https, https.basic</param>
        /// <param name="ip">The ip address where the service will be hosted.</param>
        /// <param name="port">The port to be used.</param>
        /// <param name="security">Enables a secure configuration. That is, http becomes https.</param>
        /// <returns>Fully qualified address</returns>
        public string GetServiceAddress(string protocol = "net.tcp", string ip = "127.0.0.1", string port = "8080", bool security = false)
        {
            if (security)
            {
                // A custom value keeps only its text after the last dot. For example, custom.http
                // with security becomes https, and custom.foo stays foo.
                if (protocol.StartsWith("custom"))
                {
                    var tokens = protocol.Split('.');
                    // With no dot, Split returns the whole string, so a bare "custom" stays
                    // "custom".
                    protocol = tokens[tokens.Length - 1];
                    protocol = protocol.Equals("http") ? Uri.UriSchemeHttps : protocol;
                }
                else
                    protocol = protocol.Equals("http.basic") ? Uri.UriSchemeHttps : (protocol.Equals("https.basic") ? Uri.UriSchemeHttps : (protocol.Equals("http") ? Uri.UriSchemeHttps : protocol));
            }
            else
            {
                if (protocol.StartsWith("custom"))
                {
                    var tokens = protocol.Split('.');
                    protocol = tokens[tokens.Length - 1];
                    // Without security, custom.https falls back to http, matching the non-custom
                    // branch below.
                    protocol = protocol.Equals(Uri.UriSchemeHttps) ? Uri.UriSchemeHttp : protocol;
                }
                else
                    protocol = protocol.Equals("http.basic") ? Uri.UriSchemeHttp : (protocol.Equals("https.basic") ? Uri.UriSchemeHttp : (protocol.Equals(Uri.UriSchemeHttps) ? Uri.UriSchemeHttp : protocol));
            }
            return string.Format("{0}://{1}:{2}", protocol, ip, port);
        }
        /// <summary>
        /// Gets the PIPE service address. If protocol starts with custom. it defines the protocol based on the last element in protocol (custom.protocol).
        /// </summary>
        /// <param name="protocol">Valid protocol is net.pipe</param>
        /// <param name="ip">The ip address where the service will be hosted.</param>
        /// <param name="port">pipe name</param>
        /// <returns>Fully qualified address</returns>
        public string GetPIPEServiceAddress(string protocol = "net.pipe", string ip = "127.0.0.1", string port = "pipe")
        {
            return string.Format("{0}://{1}/{2}", protocol, ip, port);
        }

        /// <summary>
        /// Sets the authorization policy for tcp protocol hence service host.
        /// </summary>
        /// <param name="serviceHost">Service Host.</param>
        protected virtual void SetTCPAuthorizationPolicy(ServiceHost serviceHost)
        {
        }
        /// <summary>
        /// Sets the authorization policy for pipe protocol hence service host.
        /// </summary>
        /// <param name="serviceHost">Service Host.</param>
        protected virtual void SetPIPEAuthorizationPolicy(ServiceHost serviceHost)
        {
        }
        /// <summary>
        /// Sets the authorization policy for a http protocol hence service host.
        /// </summary>
        /// <param name="serviceHost">Service Host.</param>
        protected virtual void SetHttpAuthorizationPolicy(ServiceHost serviceHost)
        {
        }
        /// <summary>
        /// Sets the authorization policy for a https protocol hence service host.
        /// </summary>
        /// <param name="serviceHost">Service Host.</param>
        protected virtual void SetHttpsAuthorizationPolicy(ServiceHost serviceHost)
        {
        }
        /// <summary>
        /// Sets the behaviour for the the ServiceHost.
        /// </summary>
        /// <param name="serviceHost">Service Host.</param>
        protected virtual void SetServiceBehaviour(ServiceHost serviceHost, int maxRecords)
        {
            // Find returns null when no ServiceDebugBehavior is present, and the next line would
            // then throw. ServiceHost normally adds one by default.
            ServiceDebugBehavior sdb = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            sdb.IncludeExceptionDetailInFaults = false;
            sdb.HttpHelpPageEnabled = false;
            sdb.HttpsHelpPageEnabled = false;

            // Runs after the endpoints are added, so the limit reaches every endpoint's
            // operations, including custom ones.
            foreach (ServiceEndpoint epnt in serviceHost.Description.Endpoints)
            {
                foreach (OperationDescription op in epnt.Contract.Operations)
                {
                    DataContractSerializerOperationBehavior dataContractBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    if (dataContractBehavior != null)
                    {
                        // Caps how many objects one message may serialize; only operations that
                        // use DataContractSerializer are affected.
                        dataContractBehavior.MaxItemsInObjectGraph = maxRecords;
                    }
                }
            }

        }
        /// <summary>
        /// Function to use when implementing a custom protocol.
        /// </summary>
        /// <param name="bindingType">Built-in: net.tcp, http, http.basic, https, https.basic. custom.{customprotocol}</param>
        /// <param name="ipAddress">ip address to use</param>
        /// <param name="port">port to use</param>
        /// <param name="relativeAddress">complementary address such as service/path</param>
        /// <param name="serviceInterface">service implemented interface</param>
        /// <param name="serviceType">service that implements the interface</param>
        /// <param name="enableSecurity">enable security</param>
        /// <param name="timeOutInMinutes">communication time out in minutes</param>
        /// <param name="maxBufferSize">max buffer size</param>
        /// <param name="maxMessageSize">maximum message size; only supported by built-in protocols</param>
        /// <param name="maxRecords">maximum number of records; not supported by built-in protocols</param>
        /// <param name="arrayLength">maximum array length; not supported by built-in protocols</param>
        /// <param name="nodeDepth">maximum node depth; not supported by built-in protocols</param>
        /// <returns>ServiceHost object</returns>
        protected virtual ServiceHost DefineCustomEndPoints(string bindingType, string ipAddress, string port, string relativeAddress, Type serviceInterface, Type serviceType, bool enableSecurity, int timeOutInMinutes, int maxBufferSize, int maxMessageSize, int maxRecords, int arrayLength, int nodeDepth)
        {
            // StartService calls this for any binding type starting with "custom", so a subclass
            // must override it to use custom protocols.
            throw new NotImplementedException("Custom endpoint definition function is not implemented.");

        }


        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        /// <param name="serviceInterface">Service interface type.</param>
        /// <param name="serviceType">Service type that implements the interface.</param>
        /// <param name="singleton">If the service implements a singleton pattern use the singleton. Send type object otherwise.</param>
        /// <param name="bindingType">Value of type string. Values can be net.tcp,net.pipe,http,http.basic,https,https.basic,custom.</param>
        /// <param name="ipAddress">Property value of type string. Server ip address value.</param>
        /// <param name="port">Property value of type string. Server port value.</param>
        /// <param name="relativeAddress">Property value of type string. Relative address of the service.</param>
        /// <param name="timeOutInMinutes">Property value of type int. Send/Receive time out in minutes.</param>
        /// <param name="enableSecurity">Property value of type bool. Enables security: https, net.tcp using windows security, net.pipe using transport mode.</param>
        /// <param name="maxBufferSize">Property value of type int. Maximum buffer size.</param>
        /// <param name="maxMessageSize">Property value of type int. Maximum message size.</param>
        /// <param name="maxRecords">Property value of type int. Maximum number of records supported by serializer. Not supported by all ports.</param>
        /// <param name="arrayLength">Property value of type int. Maximum array size supported by serializer. Not supported by all ports.</param>
        /// <param name="nodeDepth">Property value of type int. Maximum node depth supported by serializer. Not supported by all ports.</param>
        protected void StartService(string serviceName, Type serviceInterface, Type serviceType, object singleton, string bindingType, string ipAddress, string port, string relativeAddress, int timeOutInMinutes = 1, bool enableSecurity = false, int maxBufferSize = int.MaxValue, int maxMessageSize = int.MaxValue, int maxRecords = int.MaxValue, int arrayLength = int.MaxValue, int nodeDepth = 1)
        {
            // Names are stored upper-cased, so "Orders" and "ORDERS" refer to the same host.
            serviceName = serviceName.ToUpper();
            try
            {
                // The message shows the base address followed directly by the relative address,
                // with "(s) " marking secure mode.
                ReportMessage(string.Format("{0}{1}{2} PUBLISHING", enableSecurity ? "(s) " : "", GetAddress(bindingType, ipAddress, port, enableSecurity), relativeAddress));
                lock (m_HostServiceLock)
                {
                    ServiceHost serviceHost = null;
                    // A live host under the name is only reported; a Faulted or Closed one is
                    // aborted and dropped, and the service is built again.
                    if (HostedServices.Contains(serviceName))
                        serviceHost = (ServiceHost)HostedServices[serviceName];
                    if (serviceHost != null && (serviceHost.State == CommunicationState.Faulted || serviceHost.State == CommunicationState.Closed))
                    {
                        serviceHost.Abort();
                        HostedServices.Remove(serviceName);
                        serviceHost = null;
                    }
                    if (serviceHost != null)
                    {
                        try
                        {
                            if (serviceHost.State == CommunicationState.Created || serviceHost.State == CommunicationState.Opened || serviceHost.State == CommunicationState.Opening)
                                ReportMessage(string.Format("{0} ALREADY PUBLISHED", serviceName));
                            else if (serviceHost.State == CommunicationState.Closing)
                                ReportMessage(string.Format("{0} CLOSING", serviceName));

                        }
                        catch (Exception ex)
                        {
                            ReportMessage(string.Format("{0} FAILED", serviceName));
                            ReportMessage(string.Format("{0} FAILED", ex.Message));
                        }
                    }
                    else
                    {
                        // Always true here; the outer else is only reached when no host was found.
                        if (serviceHost == null)
                        {
                            if (singleton != null)
                                serviceHost = new ServiceHost(singleton, new Uri(GetAddress(bindingType, ipAddress, port, enableSecurity)));
                            else
                                serviceHost = new ServiceHost(serviceType, new Uri(GetAddress(bindingType, ipAddress, port, enableSecurity)));

                            // Register the interface with the binding of the selected protocol
                            if (bindingType.Equals(Uri.UriSchemeNetTcp))
                            {
                                SetTCPAuthorizationPolicy(serviceHost);
                                
                                // Secure TCP uses Windows credentials with encryption and signing,
                                // so clients must authenticate with a Windows identity.
                                if (enableSecurity)
                                {
                                    var nb = new NetTcpBinding(SecurityMode.Transport);
                                    nb.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                                    nb.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                                    // Streamed transfer applies to both the secure and the plain
                                    // TCP bindings.
                                    nb.TransferMode = TransferMode.Streamed;
                                    nb.MaxReceivedMessageSize = maxMessageSize;
                                    // The timeout is whole minutes; with the default of 1 it is 60
                                    // seconds.
                                    nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                    serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                }
                                else
                                {
                                    var nb = new NetTcpBinding(SecurityMode.None);
                                    nb.TransferMode = TransferMode.Streamed;
                                    nb.MaxReceivedMessageSize = maxMessageSize;
                                    nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                    serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                }
                            }
                            else if (bindingType.Equals(Uri.UriSchemeNetPipe))
                            {
                                SetPIPEAuthorizationPolicy(serviceHost);
                                NetNamedPipeBinding nb = null;
                                if (enableSecurity)
                                {
                                    nb = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
                                    nb.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                                }
                                else
                                    nb = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                                // Only the pipe binding applies maxBufferSize; the TCP and HTTP
                                // bindings ignore it.
                                nb.MaxBufferSize = maxBufferSize;
                                nb.MaxReceivedMessageSize = maxMessageSize;
                                nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                            }
                            else if (bindingType.StartsWith("http"))
                            {
                                // With security, both http and https binding types take this
                                // branch; without it, they take the plain HTTP branch. The scheme
                                // follows from GetAddress.
                                if (enableSecurity)
                                {
                                    SetHttpsAuthorizationPolicy(serviceHost);
                                    if (bindingType.StartsWith("http.basic") || bindingType.StartsWith("https.basic"))
                                    {
                                        var nb = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
                                        nb.MessageEncoding = WSMessageEncoding.Text;
                                        nb.TextEncoding = Encoding.UTF8;
                                        nb.TransferMode = TransferMode.Streamed;
                                        nb.MaxReceivedMessageSize = maxMessageSize;
                                        nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                        serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                    }
                                    else
                                    {
                                        var nb = new NetHttpsBinding(BasicHttpsSecurityMode.Transport);
                                        nb.MessageEncoding = NetHttpMessageEncoding.Text;
                                        nb.TextEncoding = Encoding.UTF8;
                                        nb.TransferMode = TransferMode.Streamed;
                                        nb.MaxReceivedMessageSize = maxMessageSize;
                                        nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                        serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                    }

                                }
                                else
                                {
                                    if (bindingType.StartsWith("http.basic") || bindingType.StartsWith("https.basic"))
                                    {
                                        var nb = new BasicHttpBinding(BasicHttpSecurityMode.None);
                                        nb.MessageEncoding = WSMessageEncoding.Text;
                                        nb.TextEncoding = Encoding.UTF8;
                                        nb.TransferMode = TransferMode.Streamed;
                                        nb.MaxReceivedMessageSize = maxMessageSize;
                                        nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                        serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                    }
                                    else
                                    {
                                        var nb = new NetHttpBinding(BasicHttpSecurityMode.None);
                                        nb.MessageEncoding = NetHttpMessageEncoding.Text;
                                        nb.TextEncoding = Encoding.UTF8;
                                        nb.TransferMode = TransferMode.Streamed;
                                        nb.MaxReceivedMessageSize = maxMessageSize;
                                        nb.ReceiveTimeout = new TimeSpan(0, timeOutInMinutes, 0);
                                        serviceHost.AddServiceEndpoint(serviceInterface, nb, relativeAddress);
                                    }
                                }
                            }
                            else if (bindingType.StartsWith("custom")) 
                            {
                                // The host built above is replaced by the one returned here, and
                                // the override must supply its own endpoints.
                                serviceHost = DefineCustomEndPoints(bindingType, ipAddress, port, relativeAddress, serviceInterface, serviceType, enableSecurity, timeOutInMinutes, maxBufferSize, maxMessageSize, maxRecords, arrayLength, nodeDepth);
                            }
                            // The behaviour is applied before Open, because a WCF description can
                            // no longer be changed after the host opens.
                            SetServiceBehaviour(serviceHost, maxRecords);
                            // The host is stored once it is open, so a failed Open leaves no
                            // host under the name and the start can be tried again.
                            serviceHost.Open();
                            HostedServices.Add(serviceName, serviceHost);
                            ReportMessage(string.Format("{0} PUBLISHING OK", serviceName));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format("{0} FAILED", serviceName));
                // Every failure is reported rather than thrown, so callers cannot detect it
                // without a handler.
                ReportMessage(ex.Message);
            }
        }
        /// <summary>
        /// Stops the service.
        /// </summary>
        /// <param name="serviceName">Property value of type string. Name of the service to stop.</param>
        protected void StopService(string serviceName)
        {
            serviceName = serviceName.ToUpper();
            try
            {
                ReportMessage(string.Format("{0} CLOSING", serviceName));
                lock (m_HostServiceLock)
                {
                    ServiceHost serviceHost = null;
                    // Contains is case-sensitive on the key, but stored keys are already
                    // upper-cased, so the loop below finds the same entry.
                    if (HostedServices.Contains(serviceName))
                    {
                        foreach (DictionaryEntry o in HostedServices)
                        {
                            if (((string)o.Key).Equals(serviceName, StringComparison.OrdinalIgnoreCase))
                            {
                                serviceHost = (ServiceHost)o.Value;
                            }
                        }
                        if (serviceHost == null)
                        {
                            // Reached only when a null value was stored under the name. The entry
                            // is removed so the name can be reused.
                            HostedServices.Remove(serviceName);
                            ReportMessage(string.Format("{0} ALREADY CLOSED", serviceName));
                        }
                        else if (serviceHost != null)
                        {
                            // Faulted, Closing and Closed hosts are aborted and dropped.
                            if (serviceHost.State == CommunicationState.Faulted || serviceHost.State == CommunicationState.Closing || serviceHost.State == CommunicationState.Closed)
                            {
                                serviceHost.Abort();
                                HostedServices.Remove(serviceName);
                                serviceHost = null;
                                ReportMessage(string.Format("{0} ALREADY CLOSED", serviceName));
                            }
                            else if (serviceHost.State == CommunicationState.Opening || serviceHost.State == CommunicationState.Opened)
                            {
                                try
                                {
                                    // After a successful Close the host stays in the table as
                                    // Closed; a later StopService removes it, and StartService
                                    // builds the service again.
                                    serviceHost.Close();
                                    ReportMessage(string.Format("{0} CLOSING OK", serviceName));
                                }
                                catch (Exception ex)
                                {
                                    ReportMessage(string.Format("{0} CLOSING FAILED", serviceName));
                                    ReportMessage(string.Format("{0} CLOSING FAILED", ex.Message));
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReportMessage(string.Format("{0} CLOSING FAILED", serviceName));
                ReportMessage(string.Format("{0} CLOSING FAILED", ex.Message));
            }
        }

        /// <summary>
        /// Starts all the services.
        /// </summary>
        public virtual void StartServices()
        {
        }
        /// <summary>
        /// Stops all the services.
        /// </summary>
        public virtual void StopServices()
        {
        }
        #endregion
    }
}
