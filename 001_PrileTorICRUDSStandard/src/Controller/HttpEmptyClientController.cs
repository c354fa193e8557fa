/*
 * Drives a remote HTTP service whose create, read, update, delete and list operations take no
 * input, and returns items of type T decoded from JSON envelopes. A lazily built
 * HttpEmptyServiceClient performs these calls. Its message, response and exception events are
 * forwarded into the base controller's Report methods. EmptyMethod builds its own request against
 * the service address, optionally adds a W-Target header, and blocks until the reply arrives.
 * Address parts and the secured flag are fixed when the controller is constructed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PrileTor.ICRUDS.Standard.CRUDS;

namespace PrileTor.ICRUDS.Standard.Controller
{
    /// <summary>
    /// Each operation is a call without arguments; T must be a reference type so it can be the
    /// content of the JSON envelopes.
    /// </summary>
    public class HttpEmptyClientController<T> : EmptyCRUDController<T> where T : class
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
		/// Makes Protocol return https instead of http; it can only be set through the
		/// five-argument constructor.
		/// </summary>
		private bool m_Secured = false;

		private HttpEmptyServiceClient m_HttpEmptyServiceClient = null;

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
		/// Creates the client on first read and subscribes the three handlers then. Every later
		/// read returns the same instance, so the handlers are never attached twice.
		/// </summary>
		public HttpEmptyServiceClient HttpEmptyServiceClient
		{
			get
			{
				if(m_HttpEmptyServiceClient == null)
				{
					m_HttpEmptyServiceClient = new HttpEmptyServiceClient(m_IPAddress, m_Port, m_ServiceUri, m_Secured);
					m_HttpEmptyServiceClient.OnMessage += M_HttpEmptyServiceClient_OnMessage;
					m_HttpEmptyServiceClient.OnHttpResponse += M_HttpEmptyServiceClient_OnHttpResponse;
					m_HttpEmptyServiceClient.OnHttpExceptionResponse += M_HttpEmptyServiceClient_OnHttpExceptionResponse;
				}

				return m_HttpEmptyServiceClient;
			}
		}

		#endregion






		#region [ Private Methods ]


		private void M_HttpEmptyServiceClient_OnMessage(object parameter)
		{
			ReportMessage((ActionMessage)parameter);
		}
		/// <summary>
		/// Reports the failure text as an exception object, tagged with the method type and target
		/// of the failed call.
		/// </summary>
		private void M_HttpEmptyServiceClient_OnHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
		{
			ReportExceptionObject(httpResponseEventArgument.ResponseContent, new MethodEventArgs { MethodType = httpResponseEventArgument.MethodType, MethodInput = new MethodInput() { Target = httpResponseEventArgument.Target } });
		}
		/// <summary>
		/// Chooses the envelope by method type: one object for Create, Read, Update and Delete, a
		/// list for List, and nothing for other types. A non-null errors member is reported as an
		/// error instead of as content.
		/// </summary>
		private void M_HttpEmptyServiceClient_OnHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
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
		/// Stores the address parts as given, without checks; the secured flag keeps its default of
		/// false on this path.
		/// </summary>
		public HttpEmptyClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "")
		{
			m_IPAddress = ipAddress;
			m_Port = port;
			m_ServiceUri = serviceUri;
			m_ServiceTitle = serviceTitle;
		}
		/// <summary>
		/// Http service client initialization.
		/// </summary>
		/// <param name="ipAddress">Http service server IP address.</param>
		/// <param name="port">Http service server address port.</param>
		/// <param name="serviceUri">Http service path.</param>
		/// <param name="serviceTitle">Http service title.</param>
		/// <param name="secured">Whether https is used.</param>
		public HttpEmptyClientController(string ipAddress, string port, string serviceUri, string serviceTitle = "", bool secured = false) : this(ipAddress, port, serviceUri, serviceTitle)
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
		/// Unwraps a single-object envelope without looking at its errors member.
		/// </summary>
		public T GetCRUDSObjectResponse(string json)
		{
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(json);
			return _result.content;
		}
		/// <summary>
		/// Unwraps a list envelope without looking at its errors member.
		/// </summary>
		public List<T> GetCRUDSListResponse(string json)
		{
			CRUDSContentListResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(json);
			return _result.contents;
		}

		/// <summary>
		/// Returns the lazily built client, so calling this also creates it and wires its events if
		/// needed.
		/// </summary>
		protected override object CRUDSource()
		{ return HttpEmptyServiceClient; }
		/// <summary>
		/// Asks the client to create with no payload, blocks for the reply text and returns the
		/// content of its envelope.
		/// </summary>
		public override T Create()
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Create, Message = "HttpEmptyClientController creating content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpEmptyServiceClient.Create());
			
			return _result.content;
		}
		public override T Read()
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Read, Message = "HttpEmptyClientController reading content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpEmptyServiceClient.Read());
			
			return _result.content;
		}
		public override T Update()
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Update, Message = "HttpEmptyClientController updating content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpEmptyServiceClient.Update());
			
			return _result.content;
		}
		public override T Delete()
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.Delete, Message = "HttpEmptyClientController deleting content object." });
			CRUDSContentResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentResponse<T>>(HttpEmptyServiceClient.Delete());
			
			return _result.content;
		}
		/// <summary>
		/// Same pattern as the single-object calls, but the reply is read as a list envelope and
		/// its contents are returned.
		/// </summary>
		public override List<T> List()
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.List, Message = "HttpEmptyClientController listing content objects." });
			CRUDSContentListResponse<T> _result = JsonConvert.DeserializeObject<CRUDSContentListResponse<T>>(HttpEmptyServiceClient.List());
			
			return _result.contents;
		}

		/// <summary>
		/// Invokes a named endpoint and returns the raw reply text; unlike the parameterized
		/// controller, every target, Read or not, is sent as a bodiless GET.
		/// </summary>
		public override object EmptyMethod(string target)
		{
			ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyMethod, Message = string.Format("HttpEmptyClientController invoking {0} method.", target) });

			// Target name indicates Content and target Method
			string _wTarget = null;
			// A target like "Sum:Math" becomes the path segment "Sum" plus a W-Target header
			// "Math". A leading colon, or two or more colons, keeps the whole target as the path.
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
			HttpRequestMessage _request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("{0}/{1}", ServiceAddress, target)));
			// The header is added only when the target held exactly one colon after its first
			// character.
			if(_wTarget != null)
				_request.Headers.Add("W-Target", _wTarget);
			// Sends on the client's HttpClient directly and blocks the calling thread until the
			// response arrives.
			HttpResponseMessage _response = HttpEmptyServiceClient.HttpClient.SendAsync(_request).Result;
			// Only status 200 is success; every other status, including other 2xx codes, is
			// treated as a failure.
			if(_response.StatusCode == HttpStatusCode.OK)
			{
				ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyMethod, Message = string.Format("HttpEmptyClientController invoking {0} method Ok.", target) });
				string _result = _response.Content.ReadAsStringAsync().Result;

				ReportObject(_result, new MethodEventArgs { MethodType = MethodType.EmptyMethod, MethodInput = new MethodInput() { Target = target } });
				return _result;
			}
			else
			{
				ReportMessage(new ActionMessage() { MethodType = MethodType.EmptyMethod, Message = string.Format("HttpEmptyClientController invoking {0} method resulted in error.", target) });

				// The failure goes through the client's ReportHttpExceptionResponse so it reaches
				// the exception handler above, and the throw then hands it to the caller as well.
				HttpEmptyServiceClient.ReportHttpExceptionResponse(this, new HttpResponseEventArgument(MethodType.EmptyMethod, string.Format("Request failed: {0}", _response.StatusCode), target));
				throw new HttpRequestException(string.Format("Request failed: {0}", _response.StatusCode));
			}
		}
		#endregion
    }
}
