/*
 * Carries out the CRUD operations for content type T over HTTP. Each call turns its input into
 * JSON, hands it to a lazily built HttpServiceClient, and unwraps the CRUDSContentResponse or
 * CRUDSContentListResponse envelope that comes back. Results travel two ways: as the return values
 * of Create, Read, Update, Delete, List, Method and MethodObject, and through the client's
 * OnHttpResponse and OnHttpExceptionResponse events, which the controller re-raises as content,
 * list, error or exception events through the base class Report methods. The address fields set by
 * the constructor feed both the cached client and ServiceAddress, and a progress message is
 * reported before each request.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using PrileTor.ICRUDS.CRUDS;

namespace PrileTor.ICRUDS.Controller
{
    /// <summary>
    /// Http net client controller
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HttpClientController<T> : CRUDController<T> where T : class
    {
        /// <summary>
        /// IP Address
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        /// <summary>
        /// Port number
        /// </summary>
        private string m_Port = "80";
        /// <summary>
        /// Service Uri
        /// </summary>
        private string m_ServiceUri = "service1";
        /// <summary>
        /// Service title
        /// </summary>
        private string m_ServiceTitle = string.Empty;
        /// <summary>
        /// Secured or not
        /// </summary>
        private bool m_Secured = false;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="serviceUri">ServiceUri</param>
        public HttpClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "")
        {
            // The values are stored without checks. A null serviceUri makes ServiceAddress throw
            // when Method or MethodObject runs.
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceUri = serviceUri;
            m_ServiceTitle = serviceTitle;
        }
        public HttpClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "", bool secured = false) : this(ipAddress, port, serviceUri, serviceTitle)
        {
            // The chained constructor sets the four strings first, so m_Secured is the only field
            // left to assign here.
            m_Secured = secured;
        }
        /// <summary>
        /// Base address
        /// </summary>
        string BaseAddress
        {
            get
            {
                return string.Format("{0}://{1}:{2}", Protocol, m_IPAddress, m_Port);
            }
        }
        /// <summary>
        /// Service address
        /// </summary>
        string ServiceAddress
        {
            get
            {
                string uri = m_ServiceUri.Replace("//", "/");
                uri = uri.StartsWith("/")? uri.Remove(0, 1) : uri;
                return string.Format("{0}://{1}:{2}/{3}", Protocol, m_IPAddress, m_Port, uri);
            }
        }
        /// <summary>
        /// Protocol
        /// </summary>
        public string Protocol
        {
            get
            {
                // Depends only on m_Secured, which has no setter after construction, so the scheme
                // is fixed for the life of the controller.
                return m_Secured?  "https" : "http";
            }
        }
        /// <summary>
        /// IP Address
        /// </summary>
        public string IPAddress
        {
            get { return m_IPAddress; }
        }
        /// <summary>
        /// Port number
        /// </summary>
        public string Port
        {
            get { return m_Port; }
        }
        /// <summary>
        /// Service Uri
        /// </summary>
        public string ServiceUri
        {
            get { return m_ServiceUri; }
        }
        /// <summary>
        /// Service title
        /// </summary>
        public string ServiceTitle
        {
            get { return m_ServiceTitle; }
            // ServiceTitle is the only address-related value with a setter, and it is not passed
            // to the HttpServiceClient.
            set { m_ServiceTitle = value; }
        }
        /// <summary>
        /// Secured or not
        /// </summary>
        public bool Secured
        {
            get { return m_Secured; }
        }
        /// <summary>
        /// Http service client
        /// </summary>
        HttpServiceClient m_HttpServiceClient = null;
        /// <summary>
        /// Http service client
        /// </summary>
        public HttpServiceClient HttpServiceClient
        {
            get
            {
                // The client is created on first access, from the same fields that ServiceAddress
                // reads, and its three events are subscribed exactly once. Every CRUD call and
                // CRUDSource go through this getter, so the handlers are attached before any
                // request is sent.
                if (m_HttpServiceClient == null)
                {
                    m_HttpServiceClient = new HttpServiceClient(m_IPAddress, m_Port, m_ServiceUri, m_Secured);
                    m_HttpServiceClient.OnMessage += M_HttpServiceClient_OnMessage;
                    m_HttpServiceClient.OnHttpResponse += M_HttpServiceClient_OnHttpResponse;
                    m_HttpServiceClient.OnHttpExceptionResponse += M_HttpServiceClient_OnHttpExceptionResponse;
                }
                return m_HttpServiceClient;
            }
        }

        private void M_HttpServiceClient_OnMessage(object parameter)
        {
            // The cast assumes the client's message parameter is an ActionMessage. Any other type
            // throws InvalidCastException.
            ReportMessage((ActionMessage)parameter);
        }

        private void M_HttpServiceClient_OnHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            // The raw response text is used twice: as the content of the CRUDSObjectResponse and
            // as ExceptionMessage, with Exception set to true. OnExceptionObject subscribers
            // therefore get the text together with the method type and target.
            ReportExceptionObject(
                new CRUDSObjectResponse() { content = httpResponseEventArgument.ResponseContent, errors = null },
                new MethodEventArgs() { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target }, Exception = true, ExceptionMessage = httpResponseEventArgument.ResponseContent });
        }

        private void M_HttpServiceClient_OnHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            // Create, Read, Update and Delete share the single-content envelope, and List uses the
            // list envelope. Any other method type, such as Method or MethodObject, is ignored
            // here; those two report their results themselves through ReportObject.
            if (httpResponseEventArgument.MethodType == MethodType.Create || httpResponseEventArgument.MethodType == MethodType.Read ||
                httpResponseEventArgument.MethodType == MethodType.Update || httpResponseEventArgument.MethodType == MethodType.Delete)
            {
                CRUDSContentResponse<T> responseObject = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(httpResponseEventArgument.ResponseContent);
                // Only null counts as no errors, so an empty errors array still goes to
                // ReportError and the content is not reported. If the text deserializes to null,
                // reading errors throws NullReferenceException.
                if (responseObject.errors != null)
                {
                    ReportError(responseObject.errors,
                            new MethodEventArgs() { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
                }
                else
                {
                    ReportContentObject(responseObject.content,
                              new MethodEventArgs() { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
                }
            }
            else if (httpResponseEventArgument.MethodType == MethodType.List)
            {
                // The same errors-first rule applies to lists. The envelope's total value is not
                // forwarded; only contents is.
                CRUDSContentListResponse<T> responseObject = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(httpResponseEventArgument.ResponseContent);
                if (responseObject.errors != null)
                {
                    ReportError(responseObject.errors,
                            new MethodEventArgs() { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
                }
                else
                {
                    ReportContentObjectList(responseObject.contents,
                              new MethodEventArgs() { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
                }
            }
        }

        public string GetJSONContent(T contentObject)
        {
            // Used for typed content objects. The object overload below takes SearchInput and
            // MethodObject payloads, and both produce the same JSON through SerializeObject.
            return Newtonsoft.Json.JsonConvert.SerializeObject(contentObject);
        }
        public string GetJSONContent(Object contentObject)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(contentObject);
        }
        public T GetObject(string json) {
            // Parses bare JSON for T, with no CRUDS envelope, unlike GetCRUDSObjectResponse.
            return JsonConvert.DeserializeObject<T>(json);
        }
        public List<T> GetObjectsList(string json)
        {
            // Parses a bare JSON array with no envelope, so a response wrapped in contents and
            // errors will not match this shape.
            return JsonConvert.DeserializeObject<List<T>>(json);
        }

        public T GetCRUDSObjectResponse(string json)
        {
            // Unwraps the envelope and drops its errors. When the server sends errors, a
            // synchronous caller usually gets null content, and the errors are visible only
            // through the OnHttpResponse handler above.
            CRUDSContentResponse<T> responseObject = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(json);
            return responseObject.content;
        }
        public List<T> GetCRUDSListResponse(string json)
        {
            // Drops both errors and total, returning only the contents list.
            CRUDSContentListResponse<T> responseObject = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(json);
            return responseObject.contents;
        }
        /// <summary>
        /// CRUDS source
        /// </summary>
        /// <returns></returns>
        protected override object CRUDSource()
        {
            // Reading the property here also creates the client and hooks its events on first use.
            return HttpServiceClient;
        }
        /// <summary>
        /// Create method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public override T Create(T contentObject)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "HttpClientController creating content object." });
            return GetCRUDSObjectResponse(
                HttpServiceClient.Create(GetJSONContent(contentObject)));
        }
        /// <summary>
        /// Read method
        /// </summary>
        /// <param name="id">Content id input</param>
        /// <returns>Content object</returns>
        public override T Read(object id)
        {
            // id.ToString() runs before anything is sent, so a null id throws
            // NullReferenceException. The later (string) cast makes a non-string id, such as an
            // int, throw InvalidCastException after the message has been reported.
            ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = string.Format("HttpClientController reading content ({0}) object.", id.ToString()) });
            return GetCRUDSObjectResponse(
                HttpServiceClient.Read((string)id));
        }
        /// <summary>
        /// Update method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public override T Update(T contentObject)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "HttpClientController updating content object." });
            // The whole serialized object is sent; the server is left to pick out the key.
            return GetCRUDSObjectResponse(
                HttpServiceClient.Update(GetJSONContent(contentObject)));
        }
        /// <summary>
        /// Delete method
        /// </summary>
        /// <param name="contentObject">Content object input</param>
        /// <returns>Content object</returns>
        public override T Delete(T contentObject)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "HttpClientController deleting content object." });
            // Delete sends the full serialized object, not just an id as Read does.
            return GetCRUDSObjectResponse(
                HttpServiceClient.Delete(GetJSONContent(contentObject)));
        }
        /// <summary>
        /// List method
        /// </summary>
        /// <param name="searchInput">search input</param>
        /// <returns>Contents object list</returns>
        public override List<T> List(SearchInput searchInput)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "HttpClientController listing content objects." });
            // This is the same envelope parse as GetCRUDSListResponse, done inline. searchInput
            // goes through the object overload of GetJSONContent.
            CRUDSContentListResponse<T> responseObject =
            JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(
                HttpServiceClient.List(GetJSONContent(searchInput)));
            return responseObject.contents;
        }
        /// <summary>
        /// Method for calling method (http post)
        /// </summary>
        /// <param name="target">Target object</param>
        /// <returns>Content object</returns>
        public override Object Method(string target)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method.", target) });
            HttpResponseMessage responseMessage = HttpServiceClient.HttpClient.PostAsync(new Uri(
                    string.Format("{0}/{1}", ServiceAddress, target)), null).Result;
            // Only 200 OK counts as success. Other 2xx codes, such as 201 or 204, take the error
            // branch.
            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method Ok.", target) });
                string result = responseMessage.Content.ReadAsStringAsync().Result;
                // The body goes to OnObject subscribers and the caller as a raw string, without
                // being deserialized.
                ReportObject(result, new MethodEventArgs() { MethodType = MethodType.Method, MethodInput = new MethodInput() { Target = target } });
                return result;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method resulted in error.", target) });
                // The failure is reported through the client with this controller as the source,
                // and then the same status text is thrown. Event subscribers and the direct caller
                // both learn of it.
                HttpServiceClient.ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Method, string.Format("Request failed: {0}", responseMessage.StatusCode), target));
                throw new HttpRequestException(string.Format("Request failed: {0}", responseMessage.StatusCode));
            }
        }
        /// <summary>
        /// Method for calling content method (http post)
        /// </summary>
        /// <param name="contentObject">Content object</param>
        /// <param name="target">Target object</param>
        /// <returns>Content object</returns>
        public override Object MethodObject(Object contentObject, string target)
        {
            ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method.", target) });
            // The payload is serialized to JSON and sent as UTF-8 with the application/json
            // content type. The rest mirrors Method.
            HttpResponseMessage responseMessage = HttpServiceClient.HttpClient.PostAsync(new Uri(
           string.Format("{0}/{1}", ServiceAddress, target)), new StringContent(GetJSONContent(contentObject), System.Text.Encoding.UTF8, "application/json")).Result;
            // As in Method, any status other than 200 OK is treated as a failure.
            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method Ok.", target) });
                string result = responseMessage.Content.ReadAsStringAsync().Result;
                // Reported with MethodType.MethodObject, so subscribers can tell this result apart
                // from a plain Method call on the same target.
                ReportObject(result, new MethodEventArgs() { MethodType = MethodType.MethodObject, MethodInput = new MethodInput() { Target = target } });
                return result;
            }
            else
            {
                ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method resulted in error.", target) });
                // The failure is reported through the client before the throw, just as in Method,
                // but tagged MethodObject.
                HttpServiceClient.ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.MethodObject, string.Format("Request failed: {0}", responseMessage.StatusCode), target));
                throw new HttpRequestException(string.Format("Request failed: {0}", responseMessage.StatusCode));
            }
        }
    }
}
