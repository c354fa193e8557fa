/*
 * Synchronous HTTP client that calls a JSON service by fixed verb paths and hands back the raw
 * response text. The constructor fixes host, port, service path and scheme, and GetServiceAddress
 * combines them into a base URL. Each of Create, Read, Update, Delete and List sends a GET to that
 * URL plus its verb and blocks on the task result. On status 200 it reports success, raises
 * OnHttpResponse with the body and returns it. On any other status it reports the error, raises
 * OnHttpExceptionResponse and throws HttpRequestException. All calls share one lazily created
 * HttpClient.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PrileTor.ICRUDS.Standard
{
    public class HttpEmptyServiceClient : IHttpEmptyCRUDL
    {
        #region attributes

        /// <summary>
        /// The constructor overwrites these defaults with its arguments, null ones included.
        /// </summary>
        string m_IPAddress = "127.0.0.1";
        string m_Port = "80";
        string m_ServiceUri = "service1";
        private bool m_Secured = false;

        string GetBaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}", (m_Secured ? "https" : "http"), m_IPAddress, m_Port);
            }
        }

        string GetServiceAddress
        {
            get
            {
                string serviceUri = m_ServiceUri.Replace("//", "/");
                
                serviceUri = (serviceUri.StartsWith("/") ? serviceUri.Remove(0, 1) : serviceUri);

                return string.Format("{0}://{1}:{2}/{3}", (m_Secured ? "https" : "http"), m_IPAddress, m_Port, serviceUri);
            }
        }

        private HttpClient m_HttpClient = null;

        #endregion

        #region Properties

        public string Protocol
        {
            get
            {
                // Derived from the same flag as the URL scheme, so it matches the addresses built
                // in this class.
                return (m_Secured ? "https" : "http");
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

        public bool Secured
        {
            get
            {
                return m_Secured;
            }
        }

        public HttpClient HttpClient
        {
            get
            {
                // Created on first access and then reused by every verb method. BaseAddress is
                // set, but each request passes an absolute Uri built from GetServiceAddress, which
                // takes precedence over it. The Accept header asks for JSON and the timeout is two
                // minutes; a timeout surfaces as an exception from .Result, not as a non-200
                // status.
                if (m_HttpClient == null)
                {
                    m_HttpClient = new HttpClient();
                    m_HttpClient.BaseAddress = new Uri(this.GetBaseAddress);
                    m_HttpClient.DefaultRequestHeaders.Accept.Clear();
                    m_HttpClient.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    m_HttpClient.Timeout = new TimeSpan(0, 2, 0);
                }
                return m_HttpClient;
            }
        }

        #endregion

        #region Delegates

        public delegate void ResponseDelegate(object source, HttpResponseEventArgument httpResponseEventArgument);

        #endregion

        #region Events

        public event ResponseDelegate OnHttpResponse;

        /// <summary>
        /// Raised only after a 200 response, with the body text, and synchronously, before the verb
        /// method returns.
        /// </summary>
        public void ReportHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            if (OnHttpResponse != null)
            {
                OnHttpResponse(source, httpResponseEventArgument);
            }
        }
        public event ResponseDelegate OnHttpExceptionResponse;

        /// <summary>
        /// Raised only for a non-200 status, just before the exception is thrown, so handlers see
        /// the failure even if the caller catches it.
        /// </summary>
        public void ReportHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            if (OnHttpExceptionResponse != null)
            {
                OnHttpExceptionResponse(source, httpResponseEventArgument);
            }
        }

        public event ObjectParamDelegate OnMessage = null;

        public void ReportMessage(ActionMessage actionMessage)
        {
            if (OnMessage != null)
            {
                OnMessage(actionMessage);
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// No argument is checked here; a bad value shows up only when the first request builds its
        /// URI.
        /// </summary>
        public HttpEmptyServiceClient(string ipAddress, string port, string serviceUri, bool secured)
        {
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            m_Secured = secured;
        }
        #endregion

        #region creation method
        public string Create()
        {
            ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Create, Message = "HttpEmptyServiceClient creating content object." });

            // Blocking on .Result makes the call synchronous. A transport failure such as no
            // connection or a timeout arrives as an AggregateException from .Result and raises
            // none of this class's events. Only status 200 counts as success, so 201 or 204 take
            // the error branch.
            HttpResponseMessage response = HttpClient.GetAsync(new Uri(string.Format("{0}/{1}", GetServiceAddress, "create"))).Result;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Create, Message = "HttpEmptyServiceClient creating content object ok." });

                // The body is read as a string and not parsed; callers or event handlers interpret
                // the JSON.
                var result = response.Content.ReadAsStringAsync().Result;

                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Create, result, null));

                return result;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Create, Message = string.Format("HttpEmptyServiceClient creating content object resulted in error {0} {1}.", response.StatusCode, response.ReasonPhrase) });

                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Create, string.Format("Request failed: {0}", response.StatusCode), null));

                // The thrown message carries only the status code; the reason phrase goes only to
                // the OnMessage report above.
                throw new HttpRequestException(string.Format("Request failed: {0}", response.StatusCode));
            }
        }
        #endregion

        #region read method
        public string Read()
        {
            ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Read, Message = "HttpEmptyServiceClient reading content object." });

            // The empty third argument leaves a trailing slash, so Read requests ".../read/" while
            // the other verbs have none.
            HttpResponseMessage response = HttpClient.GetAsync(new Uri(string.Format("{0}/{1}/{2}", GetServiceAddress, "read", ""))).Result;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Read, Message = "HttpEmptyServiceClient reading content object ok." });

                var result = response.Content.ReadAsStringAsync().Result;

                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Read, result, null));

                return result;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Read, Message = string.Format("HttpEmptyServiceClient reading content object resulted in error {0} {1}.", response.StatusCode, response.ReasonPhrase) });

                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Read, string.Format("Request failed: {0}", response.StatusCode), null));

                throw new HttpRequestException(string.Format("Request failed: {0}", response.StatusCode));
            }
        }
        #endregion

        #region update method
        public string Update()
        {
            ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Update, Message = "HttpEmptyServiceClient updating content object." });

            // Update is sent as a plain GET with no body, like every verb here.
            HttpResponseMessage response = HttpClient.GetAsync(new Uri(string.Format("{0}/{1}", GetServiceAddress, "update"))).Result;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Update, Message = "HttpEmptyServiceClient updating content object ok." });

                var result = response.Content.ReadAsStringAsync().Result;

                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Update, result, null));

                return result;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Update, Message = string.Format("HttpEmptyServiceClient updating content object resulted in error {0} {1}.", response.StatusCode, response.ReasonPhrase) });

                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Update, string.Format("Request failed: {0}", response.StatusCode), null));

                throw new HttpRequestException(string.Format("Request failed: {0}", response.StatusCode));
            }
        }
        #endregion

        #region delete method
        public string Delete()
        {
            ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Delete, Message = "HttpEmptyServiceClient deleting content object." });

            // Delete also uses GET, so the operation is identified to the server only by the path.
            HttpResponseMessage response = HttpClient.GetAsync(new Uri(string.Format("{0}/{1}", GetServiceAddress, "delete"))).Result;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Delete, Message = "HttpEmptyServiceClient deleting content object ok." });

                var result = response.Content.ReadAsStringAsync().Result;

                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Delete, result, null));

                return result;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.Delete, Message = string.Format("HttpEmptyServiceClient deleting content object resulted in error {0} {1}.", response.StatusCode, response.ReasonPhrase) });

                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Delete, string.Format("Request failed: {0}", response.StatusCode), null));

                throw new HttpRequestException(string.Format("Request failed: {0}", response.StatusCode));
            }
        }
        #endregion

        #region list method
        public string List()
        {
            ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.List, Message = "HttpEmptyServiceClient listing content objects." });

            // Same flow as the other verbs; the returned string is the whole list response as the
            // server sent it.
            HttpResponseMessage response = HttpClient.GetAsync(new Uri(string.Format("{0}/{1}", GetServiceAddress, "list"))).Result;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.List, Message = "HttpEmptyServiceClient listing content objects ok." });

                var result = response.Content.ReadAsStringAsync().Result;

                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.List, result, null));

                return result;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = PrileTor.ICRUDS.Standard.MethodType.List, Message = string.Format("HttpEmptyServiceClient listing content objects resulted in error {0} {1}.", response.StatusCode, response.ReasonPhrase) });

                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.List, string.Format("Request failed: {0}", response.StatusCode), null));

                throw new HttpRequestException(string.Format("Request failed: {0}", response.StatusCode));
            }
        }
        #endregion
    }
}
