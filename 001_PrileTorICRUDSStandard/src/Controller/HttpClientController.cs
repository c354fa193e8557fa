/*
 * Sends create, read, update, delete and list operations for items of type T to a remote HTTP
 * service and turns the JSON replies back into T objects. The standard operations go through a
 * lazily built HttpServiceClient. That client's message, response and exception events are routed
 * into the base controller's Report methods, and replies are unwrapped from CRUDSContentResponse
 * or CRUDSContentListResponse envelopes. Method and MethodObject bypass those client calls: they
 * build raw requests against the service address and send them on the client's HttpClient,
 * blocking until the reply arrives. Address parts and the secured flag are fixed at construction
 * and are read when the client is first built.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PrileTor.ICRUDS.Standard.CRUDS;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// Maps each CRUD operation onto a synchronous HTTP call; T must be a reference type so it can
    /// be the content of the JSON envelopes.
    /// </summary>
    public class HttpClientController<T> : CRUDController<T> where T : class
    {

		#region [ Private Variables ]

		/// <summary>
		/// The constructors overwrite every one of these defaults, so the defaults only show the
		/// expected shape of each value.
		/// </summary>
		private string m_IPAddress = "127.0.0.1";
		private string m_Port = "80";
		private string m_ServiceUri = "service1";
		private string m_ServiceTitle = string.Empty;

		/// <summary>
		/// Makes Protocol return https instead of http; only the five-argument constructor sets it,
		/// because there is no setter.
		/// </summary>
		private bool m_Secured = false;

		private HttpServiceClient m_HttpServiceClient = null;

		private string BaseAddress
		{
			get { return string.Format("{0}://{1}:{2}", Protocol, m_IPAddress, m_Port); }
		}
		private string ServiceAddress
		{
			get
			{
				string _uri = m_ServiceUri.Replace("//", "/");
				_uri = _uri.StartsWith("/") ? _uri.Remove(0, 1) : _uri;
				return string.Format("{0}://{1}:{2}/{3}", this.Protocol, m_IPAddress, m_Port, _uri);
			}
		}

		#endregion



		#region [ Public Properties ]

		public string Protocol
		{
			get { return m_Secured ? "https" : "http"; }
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
		/// Builds the client on first read and subscribes the three handlers at that moment. Later
		/// reads return the same instance, so the handlers are attached only once.
		/// </summary>
		public HttpServiceClient HttpServiceClient
		{
			get
			{
				if(m_HttpServiceClient == null)
				{
					m_HttpServiceClient = new HttpServiceClient(m_IPAddress, m_Port, m_ServiceUri, m_Secured);
					m_HttpServiceClient.OnMessage += M_HttpServiceClient_OnMessage;
					m_HttpServiceClient.OnHttpResponse += M_HttpServiceClient_OnHttpResponse;
					m_HttpServiceClient.OnHttpExceptionResponse += M_HttpServiceClient_OnHttpExceptionResponse;
				}
				return m_HttpServiceClient;
			}
		}

		#endregion





		#region [ Private Methods ]


		private void M_HttpServiceClient_OnMessage(object parameter)
		{
			ReportMessage((ActionMessage)parameter);
		}
		/// <summary>
		/// Passes the failure text on as an exception object, tagged with the method type and
		/// target of the failed call.
		/// </summary>
		private void M_HttpServiceClient_OnHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
		{
			ReportExceptionObject(httpResponseEventArgument.ResponseContent, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
		}
		/// <summary>
		/// Decodes a reply by method type. Create, Read, Update and Delete carry one object, List
		/// carries a list, and any other method type is ignored here. An envelope whose errors
		/// member is non-null is reported as an error instead of as content.
		/// </summary>
		private void M_HttpServiceClient_OnHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
		{
			// Create Read Update Delete
			if(httpResponseEventArgument.MethodType == MethodType.Create || httpResponseEventArgument.MethodType == MethodType.Read || httpResponseEventArgument.MethodType == MethodType.Update || httpResponseEventArgument.MethodType == MethodType.Delete)
			{
				CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(httpResponseEventArgument.ResponseContent);

				if(_result.errors != null)
				{
					ReportError(_result.errors, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
				}
				else
				{
					ReportContentObject(_result.content, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
				}
			}
			else if(httpResponseEventArgument.MethodType == MethodType.List)
			{
				CRUDSContentListResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(httpResponseEventArgument.ResponseContent);

				if(_result.errors != null)
				{
					ReportError(_result.errors, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
				}
				else
				{
					ReportContentObjectList(_result.contents, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
				}
			}
		}
		#endregion










		#region [ Class functions ]

		/// <summary>
		/// Stores the address parts as given, without checks, so a malformed value only surfaces
		/// when a URI is built from it.
		/// </summary>
		public HttpClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "")
		{
			m_IPAddress = ipAddress;
			m_Port = port;
			m_ServiceUri = serviceUri;
			m_ServiceTitle = serviceTitle;
		}
		/// <summary>
		/// Does the same as the four-argument form and then sets the secured flag, which has to be
		/// chosen here.
		/// </summary>
		public HttpClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "", bool secured = false) : this(ipAddress, port, serviceUri, serviceTitle)
		{
			m_Secured = secured;
		}

		public string GetJSONContent(T contentObject)
		{
			return JsonConvert.SerializeObject(contentObject);
		}
		public string GetJSONContent(object contentObject)
		{
			return JsonConvert.SerializeObject(contentObject);
		}
		public T GetObject(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
		public List<T> GetObjectsList(string json)
		{
			return JsonConvert.DeserializeObject<List<T>>(json);
		}
		/// <summary>
		/// Unwraps a single-object envelope; its errors member is not examined here, so an error
		/// reply yields whatever content holds.
		/// </summary>
		public T GetCRUDSObjectResponse(string json)
		{
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(json);
			return _result.content;
		}
		public List<T> GetCRUDSListResponse(string json)
		{
			CRUDSContentListResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(json);
			return _result.contents;
		}

		/// <summary>
		/// Returns the lazily built client, so calling this also creates it and wires its events if
		/// that has not happened yet.
		/// </summary>
		protected override object CRUDSource()
		{
			return HttpServiceClient;
		}
		/// <summary>
		/// Serializes the object, hands the JSON to the client's Create, blocks for the reply text
		/// and returns the envelope's content. Envelope errors are not inspected on this path.
		/// </summary>
		public override T Create(T contentObject)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "HttpClientController creating content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpServiceClient.Create(GetJSONContent(contentObject)));
			
			return _result.content;
		}
		public override T Read(object id)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = string.Format("HttpClientController reading content ({0}) object.", id.ToString()) });
			// id must be non-null, because its string form is what the client receives.
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpServiceClient.Read(id.ToString()));
			

			return _result.content;
		}
		public override T Update(T contentObject)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "HttpClientController updating content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpServiceClient.Update(GetJSONContent(contentObject)));
			

			return _result.content;
		}
		public override T Delete(T contentObject)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "HttpClientController deleting content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpServiceClient.Delete(GetJSONContent(contentObject)));
			
			return _result.content;
		}
		public override List<T> List(SearchInput searchInput)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "HttpClientController listing content objects." });
			// The search input is serialized to JSON just like a content object, and the reply is
			// read as a list envelope.
			CRUDSContentListResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(HttpServiceClient.List(GetJSONContent(searchInput)));
			
			return _result.contents;
		}


		/// <summary>
		/// Calls an arbitrary service endpoint without a request body and returns the raw reply
		/// text instead of a decoded T.
		/// </summary>
		public override object Method(string target)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method.", target) });

			// Target name indicates Content and target Method
			string _wTarget = null;
			// A target such as "Sum:Math" is split into the path segment "Sum" and a W-Target
			// header value "Math". A colon at position 0, or more than one colon, leaves the
			// target untouched and sends no header.
			if(target.IndexOf(":") > 0)
			{
				// Remove web header attribute
				string[] _targetParts = target.Split(new char[] { ':' });

				if(_targetParts.Length == 2)
				{
					target = _targetParts[0];
					_wTarget = _targetParts[1];
				}
			}
			// Invoke service
			HttpRequestMessage _request = null;
			// Only a target equal to Read, in any letter case, is sent as GET; every other target
			// becomes a POST.
			if(target.Equals("Read", StringComparison.OrdinalIgnoreCase))
			{
				_request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("{0}/{1}", ServiceAddress, target)));
			}
			else
			{
				_request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("{0}/{1}", ServiceAddress, target)));
			}
			if(_wTarget != null)
				_request.Headers.Add("W-Target", _wTarget);
			// Sends directly on the client's HttpClient rather than through its CRUD helpers,
			// blocking the calling thread until the response arrives.
			HttpResponseMessage _response = HttpServiceClient.HttpClient.SendAsync(_request).Result;

			// Only status 200 counts as success; any other code, including other 2xx codes, goes
			// to the error branch.
			if(_response.StatusCode == HttpStatusCode.OK)
			{
				ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method Ok.", target) });
				string _result = _response.Content.ReadAsStringAsync().Result;

				// The raw text is reported before it is returned, under the target name with its
				// header part removed.
				ReportObject(_result, new MethodEventArgs { MethodType = MethodType.Method, MethodInput = new MethodInput() { Target = target } });
				return _result;
			}
			else
			{
				ReportMessage(new ActionMessage() { MethodType = MethodType.Method, Message = string.Format("HttpClientController invoking {0} method resulted in error.", target) });

				// The failure is first pushed through the client's exception event, which reaches
				// the handler above, and is then thrown so the caller sees it too.
				HttpServiceClient.NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.Method, string.Format("Request failed: {0}", _response.StatusCode), target));
				throw new HttpRequestException(string.Format("Request failed: {0}", _response.StatusCode));
			}
		}
		/// <summary>
		/// Follows the same flow as Method, but the content object travels with the request: it is
		/// appended to the path for Read and sent as a UTF-8 JSON body for every other target.
		/// </summary>
		public override object MethodObject(object contentObject, string target)
		{
			try
			{
				ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method.", target) });

				// Target name indicates Content and target Method
				string _wTarget = null;
				if(target.IndexOf(":") > 0)
				{
					// Remove web header attribute
					string[] _targetParts = target.Split(new char[] { ':' });

					if(_targetParts.Length == 2)
					{
						target = _targetParts[0];
						_wTarget = _targetParts[1];
					}
				}
				// Invoke service
				HttpRequestMessage _request = null;
				if(target.Equals("Read", StringComparison.OrdinalIgnoreCase))
				{
					// For Read, the object's ToString result becomes the last path segment; for
					// example, target Read with object 5 requests {ServiceAddress}/Read/5.
					_request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("{0}/{1}/{2}", ServiceAddress, target, contentObject.ToString())));
				}
				else
				{
					_request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("{0}/{1}", ServiceAddress, target))) { Content = new StringContent(GetJSONContent(contentObject), Encoding.UTF8, "application/json") };
				}
				if(_wTarget != null)
					_request.Headers.Add("W-Target", _wTarget);
				HttpResponseMessage _response = HttpServiceClient.HttpClient.SendAsync(_request).Result;

				if(_response.StatusCode == HttpStatusCode.OK)
				{
					ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method Ok.", target) });
					string _result = _response.Content.ReadAsStringAsync().Result;

					ReportObject(_result, new MethodEventArgs { MethodType = MethodType.MethodObject, MethodInput = new MethodInput() { Target = target } });
					return _result;
				}
				else
				{
					ReportMessage(new ActionMessage() { MethodType = MethodType.MethodObject, Message = string.Format("HttpClientController invoking {0} content method resulted in error.", target) });

					HttpServiceClient.NotifyHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.MethodObject, string.Format("Request failed: {0}", _response.StatusCode), target));
					throw new HttpRequestException(string.Format("Request failed: {0}", _response.StatusCode));
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		#endregion
    }
}
