/*
 * Sends JSON CRUD and list requests to one HTTP service, whose address is built from a host, port,
 * service name and scheme. Each operation appends its verb to the service address, blocks until
 * the response arrives, and returns the body as a string only when the status is 200. Around every
 * request it raises OnMessage with progress text. It then raises either OnHttpResponse with the
 * body, or OnHttpExceptionResponse followed by an HttpRequestException. All calls share one lazily
 * created HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace PrileTor.ICRUDS.Standard
{
    public class HttpServiceClient : IHttpCRUDL, ICRUD<string>
    {
        public delegate void ResponseDelegate(object source, HttpResponseEventArgument httpResponseEventArgument);


        /// <summary>
        /// These are only starting values: the single constructor assigns all four fields and no
        /// other member writes them, so the host, port, service name and scheme are fixed for the
        /// client's life.
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "80";
        private string m_ServiceName = "service1";
        private bool m_Secured = false;

        /// <summary>
        /// Created on the first read of HttpClient and reused by every request after that.
        /// </summary>
        private HttpClient m_HttpClient = null;

        /// <summary>
        /// Root of the host, for example the http scheme, the host, :80 and a trailing slash; it is
        /// used only as the HttpClient base address.
        /// </summary>
        private string GetBaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}/", m_Secured ? "https" : "http", m_IPAddress, m_Port);
            }
        }

        private string GetServiceBaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}/{3}/", m_Secured ? "https" : "http", m_IPAddress, m_Port, m_ServiceName);
            }
        }

        public string Protocol
        {
            get { return (m_Secured) ? "https" : "http"; }
        }

        public string IPAddress { get { return m_IPAddress; } }
        public string Port { get { return m_Port; } }
        public string ServiceName { get { return m_ServiceName; } }
        public bool Secured { get { return m_Secured; } }

        /// <summary>
        /// Raised through ReportMessage with an ActionMessage before each request and again on
        /// success or failure.
        /// </summary>
        public event ObjectParamDelegate OnMessage = null;

        /// <summary>
        /// Builds the shared client once: Accept is cleared and then set to JSON only, and the
        /// timeout is two minutes. The CRUD methods pass absolute Uris, so the base address set
        /// here is not what routes their requests.
        /// </summary>
        public HttpClient HttpClient
        {
            get
            {
                if (m_HttpClient == null)
                {
                    m_HttpClient = new HttpClient();
                    m_HttpClient.BaseAddress = new Uri(GetBaseAddress);
                    m_HttpClient.DefaultRequestHeaders.Accept.Clear();
                    m_HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    m_HttpClient.Timeout = new TimeSpan(0, 2, 0);
                }

                return m_HttpClient;
            }
        }

        //events
        public event ResponseDelegate OnHttpResponse;
        /// <summary>
        /// Raised only for a 200 response, with the body as ResponseContent; Target stays null
        /// because the CRUD methods never pass one. The null check lets calls run with no
        /// subscribers.
        /// </summary>
        public void NotifyHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            if (OnHttpResponse != null)
            {
                OnHttpResponse(source, httpResponseEventArgument);
            }
        }

        public event ResponseDelegate OnHttpExceptionResponse;
        /// <summary>
        /// Raised just before a CRUD method throws on a non-200 status; ResponseContent holds the
        /// same "Request failed" text as the exception, not the response body.
        /// </summary>
        public void NotifyHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            if (OnHttpExceptionResponse != null)
            {
                OnHttpExceptionResponse(source, httpResponseEventArgument);
            }
        }


        /// <summary>
        /// Forwards to OnMessage when it has subscribers; with none, the message is dropped.
        /// </summary>
        public void ReportMessage(ActionMessage actionMessage)
        {
            if (OnMessage != null)
            {
                OnMessage(actionMessage);
            }
        }

        //constructor 
        public HttpServiceClient(string ipAddress, string port, string serviceName, bool secured)
        {
            // Values are stored as given, with no checks; the port stays a string and goes into
            // the URL text as is.
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceName = serviceName;
            m_Secured = secured;
        }


        /// <summary>
        /// Posts the JSON text to the create endpoint and waits on .Result. Only status 200 counts
        /// as success, so a 201 or 204 takes the error path and throws. For example, a 404 raises
        /// OnHttpExceptionResponse and throws with "Request failed: NotFound". A null contentObject
        /// makes StringContent throw after the first message has been reported.
        /// </summary>
        public string Create(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = "HttpServiceClient creating content object." });
            // Failures before any response arrives, such as the two-minute timeout, come out of
            // .Result as an AggregateException; no status branch runs, so neither response event
            // fires.
            HttpResponseMessage httpResponseMessage = HttpClient.PostAsync(new Uri(string.Format("{0}{1}", GetServiceBaseAddress, "create")), new StringContent(contentObject,Encoding.UTF8,"application/json")).Result;

            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = "HttpServiceClient creating content object ok." });
                // The body is read only on success, and the caller gets the service's JSON as an
                // unparsed string.
                string responseObject = httpResponseMessage.Content.ReadAsStringAsync().Result;
                NotifyHttpResponse(this, new HttpResponseEventArgument(MethodType.Create, responseObject));
                return responseObject;
            }
            else
            {
                ReportMessage(new ActionMessage
                {
                    MethodType = MethodType.Create,
                    Message = string.Format("HttpServiceClient creating content object resulted in error {0} {1}.", httpResponseMessage.StatusCode,httpResponseMessage.ReasonPhrase)
                });
                NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Create, string.Format("Request failed: {0}", httpResponseMessage.StatusCode)));
                // The exception text matches the event's ResponseContent; the reason phrase
                // appears only in the reported message.
                throw new HttpRequestException(string.Format("Request failed: {0}", httpResponseMessage.StatusCode));
            }
        }


        /// <summary>
        /// Uses GET with the id written into the path instead of a body. id.ToString() runs before
        /// the request, so a null id throws NullReferenceException and nothing is sent.
        /// </summary>
        public string Read(object id)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = string.Format("HttpServiceClient reading ({0}) content object.", id.ToString()) });

            HttpResponseMessage httpResponseMessage = HttpClient.GetAsync(new Uri(string.Format("{0}{1}/{2}", GetServiceBaseAddress, "read",id))).Result;

            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = string.Format("HttpServiceClient reading ({0}) content object ok.", id.ToString()) });
                string responseObject = httpResponseMessage.Content.ReadAsStringAsync().Result;
                NotifyHttpResponse(this, new HttpResponseEventArgument(MethodType.Read, responseObject));
                return responseObject;
            }
            else
            {
                ReportMessage(new ActionMessage
                {
                    MethodType = MethodType.Read,
                    Message = string.Format("HttpServiceClient reading content object resulted in error {0} {1}.", httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase)
                });
                NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Read, string.Format("Request failed: {0}", httpResponseMessage.StatusCode)));
                throw new HttpRequestException(string.Format("Request failed: {0}", httpResponseMessage.StatusCode));
            }
        }


        /// <summary>
        /// Same flow as Create, but posts to the update endpoint; only a 200 response returns the
        /// body.
        /// </summary>
        public string Update(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = "HttpServiceClient updating content object." });
            HttpResponseMessage httpResponseMessage = HttpClient.PostAsync(new Uri(string.Format("{0}{1}", GetServiceBaseAddress, "update")), new StringContent(contentObject, Encoding.UTF8, "application/json")).Result;

            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = "HttpServiceClient updating content object ok." });
                string responseObject = httpResponseMessage.Content.ReadAsStringAsync().Result;
                NotifyHttpResponse(this, new HttpResponseEventArgument(MethodType.Update, responseObject));
                return responseObject;
            }
            else
            {
                ReportMessage(new ActionMessage
                {
                    MethodType = MethodType.Update,
                    Message = string.Format("HttpServiceClient updating content object resulted in error {0} {1}.", httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase)
                });
                NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Update, string.Format("Request failed: {0}", httpResponseMessage.StatusCode)));
                throw new HttpRequestException(string.Format("Request failed: {0}", httpResponseMessage.StatusCode));
            }
        }



        /// <summary>
        /// Sends the whole content object, not an id, as the JSON POST body to the delete endpoint,
        /// and returns the response body on 200.
        /// </summary>
        public string Delete(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = "HttpServiceClient deleting content object." });
            HttpResponseMessage httpResponseMessage = HttpClient.PostAsync(new Uri(string.Format("{0}{1}", GetServiceBaseAddress, "delete")), new StringContent(contentObject, Encoding.UTF8, "application/json")).Result;

            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = "HttpServiceClient deleting content object ok." });
                string responseObject = httpResponseMessage.Content.ReadAsStringAsync().Result;
                NotifyHttpResponse(this, new HttpResponseEventArgument(MethodType.Delete, responseObject));
                return responseObject;
            }
            else
            {
                ReportMessage(new ActionMessage
                {
                    MethodType = MethodType.Delete,
                    Message = string.Format("HttpServiceClient deleting content object resulted in error {0} {1}.", httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase)
                });
                NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Delete, string.Format("Request failed: {0}", httpResponseMessage.StatusCode)));
                throw new HttpRequestException(string.Format("Request failed: {0}", httpResponseMessage.StatusCode));
            }
        }



        /// <summary>
        /// Posts the query JSON to the list endpoint; the resulting list comes back as one unparsed
        /// string that the caller must deserialize.
        /// </summary>
        public string List( string queryObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = "HttpServiceClient listing content objects." });
            HttpResponseMessage httpResponseMessage = HttpClient.PostAsync(new Uri(string.Format("{0}{1}", GetServiceBaseAddress, "list")), new StringContent(queryObject, Encoding.UTF8, "application/json")).Result;

            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = "HttpServiceClient listing content objects ok." });
                string responseObject = httpResponseMessage.Content.ReadAsStringAsync().Result;
                NotifyHttpResponse(this, new HttpResponseEventArgument(MethodType.List, responseObject));
                return responseObject;
            }
            else
            {
                ReportMessage(new ActionMessage
                {
                    MethodType = MethodType.List,
                    Message = string.Format("HttpServiceClient listing content objects resulted in error {0} {1}.", httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase)
                });
                NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.List, string.Format("Request failed: {0}", httpResponseMessage.StatusCode)));
                throw new HttpRequestException(string.Format("Request failed: {0}", httpResponseMessage.StatusCode));
            }
        }


    }
}
