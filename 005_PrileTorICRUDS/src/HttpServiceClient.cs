/*
 * Blocking HTTP client for a JSON create, read, update, delete and list service: each operation
 * sends to the service address plus its operation name and returns the reply body as a string.
 * Every call follows the same path. An ActionMessage goes to OnMessage, then the request is sent
 * on one shared HttpClient and waited on. A 200 reply raises OnHttpResponse and returns the body,
 * while any other status raises OnMessage and OnHttpExceptionResponse and then throws
 * HttpRequestException. The address parts are fixed at construction, so one instance talks to one
 * service.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace PrileTor.ICRUDS
{
    public class HttpServiceClient : IHttpCRUDL, IHttpCRUD
    {
        /// <summary>
        /// Defaults; the constructor overwrites all four before any address is built.
        /// </summary>
        private string m_IPAddress = "127.0.0.1";
        private string m_Port = "80";
        private string m_ServiceName = "service1";
        private bool m_Secured = false;
        /// <summary>
        /// Created on first access of HttpClient and then reused for every request of this
        /// instance.
        /// </summary>
        private HttpClient m_HttpClient = null;

        /// <summary>
        /// Receives ActionMessage notes before each request and again after its outcome.
        /// </summary>
        public event ObjectParamDelegate OnMessage = null;
        /// <summary>
        /// Example: with secured true, port "8443" and serviceName "items", the scheme is https,
        /// the port segment is :8443 and the service address ends in /items/, so Create posts to
        /// items/create under the host; the port string is inserted unchecked.
        /// </summary>
        private string GetBaseAddress { get => $"{(m_Secured ? "https" : "http" )}://{m_IPAddress}:{m_Port}/"; }
        private string GetServiceAddress { get => $"{(m_Secured ? "https" : "http" )}://{m_IPAddress}:{m_Port}/{m_ServiceName}/"; }
        /// <summary>
        /// Read-only views of the constructor values; Protocol follows Secured.
        /// </summary>
        public string Protocol { get => m_Secured ? "https" : "http"; }
        public string IPAddress{ get => m_IPAddress; }
        public string Port { get => m_Port; }
        public string ServiceName { get => m_ServiceName; }
        public bool Secured { get => m_Secured; }

        /// <summary>
        /// The base address, the JSON Accept header and a two-minute timeout are set once, when the
        /// client is first created; requests pass absolute URIs, so they do not resolve against the
        /// base address.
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
                    m_HttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    m_HttpClient.Timeout = new TimeSpan(0, 2, 0);
                }
                return m_HttpClient;
            }
        }

        /// <summary>
        /// All four values are stored as given, with no validation; a malformed value fails only
        /// when HttpClient or the first request builds a Uri from them.
        /// </summary>
        public HttpServiceClient(string ipAddress, string port, string serviceName, bool secured)
        {
            m_IPAddress = ipAddress;
            m_Port = port;
            m_ServiceName = serviceName;
            m_Secured = secured;
        }

        /// <summary>
        /// Raised with the response body after a 200 reply, just before the method returns that
        /// body.
        /// </summary>
        public event ResponseDelegate OnHttpResponse;
        public delegate void ResponseDelegate(object source, HttpResponseEventArgument httpResponseEventArgument);
        public void ReportHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            OnHttpResponse?.Invoke(source, httpResponseEventArgument);
        }

        /// <summary>
        /// Raised on a non-200 status with the text "Request failed: &lt;status&gt;", just before
        /// HttpRequestException is thrown; transport errors and timeouts never reach it, since they
        /// surface as an AggregateException from .Result before any status check.
        /// </summary>
        public event ResponseDelegate OnHttpExceptionResponse;
        public void ReportHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
        {
            OnHttpExceptionResponse?.Invoke(source, httpResponseEventArgument);
        }

        public void ReportMessage(ActionMessage actionMessage)
        {
            OnMessage?.Invoke(actionMessage);
        }

        /// <summary>
        /// Posts the JSON text to the create endpoint and blocks until the reply; only exactly 200
        /// counts as success, so 201 or 204 also throw.
        /// </summary>
        public string Create(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = $"HttpServiceClient creating content object." });
            // .Result blocks this thread until the whole response has been received.
            var httpResponse = HttpClient.PostAsync(
                  new Uri($"{GetServiceAddress}create"), new StringContent(contentObject, Encoding.UTF8, "application/json")).Result;
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = $"HttpServiceClient creating content object ok." });
                // The body is read only on success; on failure it is discarded and just the status
                // reaches the event and the exception.
                var resultContent = httpResponse.Content.ReadAsStringAsync().Result;
                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Create, resultContent));
                return resultContent;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Create, Message = $"HttpServiceClient creating content object resulted in error {httpResponse.StatusCode} {httpResponse.ReasonPhrase}." });
                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Create, $"Request failed: {httpResponse.StatusCode}"));
                throw new HttpRequestException($"Request failed: {httpResponse.StatusCode}");
            }
        }
        /// <summary>
        /// Sends GET to read/{id}; id must not be null, because id.ToString() runs in the first
        /// message before any request is made.
        /// </summary>
        public string Read(string id)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = $"HttpServiceClient reading ({id.ToString()}) content object." });
            var httpResponse = HttpClient.GetAsync(
                  new Uri($"{GetServiceAddress}read/{id}")).Result;
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = $"HttpServiceClient reading ({id.ToString()}) content object ok." });
                var resultContent = httpResponse.Content.ReadAsStringAsync().Result;
                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Read, resultContent));
                return resultContent;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Read, Message = $"HttpServiceClient reading content object resulted in error {httpResponse.StatusCode} {httpResponse.ReasonPhrase}." });
                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Read, $"Request failed: {httpResponse.StatusCode}"));
                throw new HttpRequestException($"Request failed: {httpResponse.StatusCode}");
            }
        }

        /// <summary>
        /// Same flow as Create against the update endpoint, also sent as POST.
        /// </summary>
        public string Update(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = $"HttpServiceClient updating content object." });
            var httpResponse = HttpClient.PostAsync(
                  new Uri($"{GetServiceAddress}update"), new StringContent(contentObject, Encoding.UTF8, "application/json")).Result;
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = $"HttpServiceClient updating content object ok." });
                var resultContent = httpResponse.Content.ReadAsStringAsync().Result;
                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Update, resultContent));
                return resultContent;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Update, Message = $"HttpServiceClient updating content object resulted in error {httpResponse.StatusCode} {httpResponse.ReasonPhrase}." });
                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Update, $"Request failed: {httpResponse.StatusCode}"));
                throw new HttpRequestException($"Request failed: {httpResponse.StatusCode}");
            }
        }
        /// <summary>
        /// Deletes by posting the whole JSON object to the delete endpoint instead of sending an
        /// HTTP DELETE; the reply body is returned.
        /// </summary>
        public string Delete(string contentObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = $"HttpServiceClient deleting content object." });
            var httpResponse = HttpClient.PostAsync(
                  new Uri($"{GetServiceAddress}delete"), new StringContent(contentObject, Encoding.UTF8, "application/json")).Result;
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = $"HttpServiceClient deleting content object ok." });
                var resultContent = httpResponse.Content.ReadAsStringAsync().Result;
                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.Delete, resultContent));
                return resultContent;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.Delete, Message = $"HttpServiceClient deleting content object resulted in error {httpResponse.StatusCode} {httpResponse.ReasonPhrase}." });
                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Delete, $"Request failed: {httpResponse.StatusCode}"));
                throw new HttpRequestException($"Request failed: {httpResponse.StatusCode}");
            }
        }
        /// <summary>
        /// Posts a JSON query to the list endpoint and returns the raw JSON reply; parsing it is
        /// left to the caller.
        /// </summary>
        public string List(string queryObject)
        {
            ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = $"HttpServiceClient listing content objects." });
            var httpResponse = HttpClient.PostAsync(
                  new Uri($"{GetServiceAddress}list"), new StringContent(queryObject, Encoding.UTF8, "application/json")).Result;
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = $"HttpServiceClient listing content objects ok." });
                var resultContent = httpResponse.Content.ReadAsStringAsync().Result;
                ReportHttpResponse(this, new HttpResponseEventArgument(MethodType.List, resultContent));
                return resultContent;
            }
            else
            {
                ReportMessage(new ActionMessage { MethodType = MethodType.List, Message = $"HttpServiceClient listing content objects resulted in error {httpResponse.StatusCode} {httpResponse.ReasonPhrase}." });
                ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.List, $"Request failed: {httpResponse.StatusCode}"));
                throw new HttpRequestException($"Request failed: {httpResponse.StatusCode}");
            }
        }
    }
}
