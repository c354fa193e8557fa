using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using PrileTor.ICRUDS.Standard.CRUDS;

namespace PrileTor.ICRUDS.Standard.Controller
{
  /// <summary>
  /// CRUD controller over HTTP; replies are JSON envelopes whose contents are turned into T.
  /// </summary>
  public class HTTPController<T> : CRUDController<T> where T : class
  {
    private string BaseAddress => string.Format("{0}://{1}:{2}/", Protocol, m_IPAddress, m_Port);
    private string ServiceBaseAddress => string.Format("{0}://{1}:{2}/{3}/", Protocol, m_IPAddress, m_Port, m_ServiceName);

    private string m_IPAddress = "127.0.0.1";
    private string m_Port = "80";
    private string m_ServiceName = "service1";
    private string m_ServiceTitle = string.Empty;
    private bool m_Secured = false;
    public string Protocol => m_Secured ? "https" : "http";
    public string IPAddress => m_IPAddress;
    public string Port => m_Port;
    public string ServiceName => m_ServiceName;
    public string ServiceTitle { get => m_ServiceTitle; set => m_ServiceTitle = value; }
    public bool Secured => m_Secured;

    private HttpServiceClient? m_HttpServiceClient = null;
    /// <summary>
    /// Built on first use from the address fields as they are at that moment, and its events are
    /// wired once; later changes to those fields do not reach an existing client.
    /// </summary>
    public HttpServiceClient HttpServiceClient
    {
      get
      {
        if (m_HttpServiceClient == null)
        {
          m_HttpServiceClient = new HttpServiceClient(m_IPAddress, m_Port, m_ServiceName, m_Secured);
          m_HttpServiceClient.OnMessage += M_HttpServiceClient_OnMessage;
          m_HttpServiceClient.OnHttpResponse += M_HttpServiceClient_OnHttpResponse;
          m_HttpServiceClient.OnHttpExceptionResponse += M_HttpServiceClient_OnHttpExceptionResponse;
        }
        return m_HttpServiceClient;
      }
    }

    private void M_HttpServiceClient_OnMessage(object parameter)
    {
      ReportMessage((ActionMessage)parameter);
    }

    private void M_HttpServiceClient_OnHttpExceptionResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
    {
      ReportExceptionObject(httpResponseEventArgument.ResponseContent, new MethodEventArgs
      {
        Exception = true,
        ExceptionMessage = httpResponseEventArgument.ResponseContent,
        MethodType = httpResponseEventArgument.MethodType,
        MethodInput = new MethodInput
        { 
          Target = httpResponseEventArgument.Target
        }
      });
    }

    private void M_HttpServiceClient_OnHttpResponse(object source, HttpResponseEventArgument httpResponseEventArgument)
    {
      // Null is grouped with the single-object calls, so it is parsed as an object envelope too.
      if ((httpResponseEventArgument.MethodType == MethodType.Null) 
        || (httpResponseEventArgument.MethodType == MethodType.Create) 
        || (httpResponseEventArgument.MethodType == MethodType.Read) 
        || (httpResponseEventArgument.MethodType == MethodType.Update) 
        || (httpResponseEventArgument.MethodType == MethodType.Delete))
      {
        ReportContentObject(GetCRUDSObjectResponse(httpResponseEventArgument.ResponseContent), new MethodEventArgs
        {
          MethodType = httpResponseEventArgument.MethodType,
          MethodInput = new MethodInput
          {
            Target = httpResponseEventArgument.Target
          }
        });
      }
      else if (httpResponseEventArgument.MethodType == MethodType.List)
      {
        // Method types outside these branches raise no content event here.
        ReportContentObjectList(GetCRUDSListResponse(httpResponseEventArgument.ResponseContent), new MethodEventArgs
        {
          MethodType = httpResponseEventArgument.MethodType,
          MethodInput = new MethodInput
          {
            Target = httpResponseEventArgument.Target
          }
        });
      }
    }
    #region[Constructors]
    /// <summary>
    /// Constructs http controller object.
    /// </summary>
    /// <param name="ipAddress">IP address for http service locator.</param>
    /// <param name="port">Port number http service listens to.</param>
    /// <param name="serviceName">Service name http locator address.</param>
    /// <param name="serviceTitle">Service display name.</param>
    public HTTPController(string ipAddress, string port, string serviceName, string serviceTitle = "") : base()
    {
      m_IPAddress = ipAddress;
      m_Port = port;
      m_ServiceName = serviceName;
      m_ServiceTitle = serviceTitle;
    }
    /// <summary>
    /// Constructs http controller object.
    /// </summary>
    /// <param name="ipAddress">IP address for http service locator.</param>
    /// <param name="port">Port number http service listens to.</param>
    /// <param name="serviceName">Service name http locator address.</param>
    /// <param name="serviceTitle">Service display name.</param>
    /// <param name="secured">Flag this service with secured access i.e. https.</param>
    public HTTPController(string ipAddress, string port, string serviceName, string serviceTitle = "", bool secured = false) 
      : this(ipAddress, port, serviceName, serviceTitle)
    {
      m_Secured = secured;
    } 
    #endregion
    #region[Helpers]
    /// <summary>
    /// Yields json data representation from content object.
    /// </summary>
    /// <param name="contentObject">The data object.</param>
    /// <returns>Json source.</returns>
    public string GetJSONContent(T contentObject)
    {
      return JsonConvert.SerializeObject(contentObject);
    }
    /// <summary>
    /// Yields json data representation from arbitrary content object.
    /// </summary>
    /// <param name="contentObject">The arbitrary data object.</param>
    /// <returns>Json source.</returns>
    public string GetJSONContent(object contentObject)
    {
      return JsonConvert.SerializeObject(contentObject);
    }
    /// <summary>
    /// Yields object from json data representation.
    /// </summary>
    /// <param name="json">The json data representation.</param>
    /// <returns>[T] Content object(s).</returns>
    public T? GetObject(string json)
    {
      // Returns null when the JSON is the literal null.
      return JsonConvert.DeserializeObject<T>(json);
    }
    /// <summary>
    /// Yields list of objects from json data representation.
    /// </summary>
    /// <param name="json">The json data representation.</param>
    /// <returns>[T] list of content object(s).</returns>
    public List<T>? GetObjectsList(string json)
    {
      return JsonConvert.DeserializeObject<List<T>>(json);
    }
    /// <summary>
    /// Yields object from json CRUDS data object representation.
    /// </summary>
    public T GetCRUDSObjectResponse(string json)
    {
      // Throws when the envelope itself is null; a missing content field comes back as null
      // despite the non-nullable return type.
      var crudsObjectResponse = JsonConvert.DeserializeObject<CRUDSObjectResponse<T>>(json);
      return crudsObjectResponse!.content!;
    }
    /// <summary>
    /// Yields list of objects from json CRUDS data list representation.
    /// </summary>
    public List<T> GetCRUDSListResponse(string json)
    {
      // A missing contents field gives null, and ToList on it in the response handler then throws.
      var crudsListResponse = JsonConvert.DeserializeObject<CRUDSListResponse<T>>(json);
      return crudsListResponse!.contents!;
    }
    #endregion
    #region[Overrides]
    protected override object? CRUDSource()
    {
      return HttpServiceClient;
    }
    #endregion
    #region[CRUD]
    /// <summary>
    /// Invokes create method on http service CRUD interface.
    /// </summary>
    /// <param name="contentObject">Content object for create operation.</param>
    /// <returns>Content object on successful operation response.</returns>
    public override T? Create(T contentObject)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Create,
        Message = "HTTPController creating content object."
      });
      // Blocks until the client returns the reply text, then unwraps the envelope; the HTTP status
      // is handled by the client.
      return GetCRUDSObjectResponse(HttpServiceClient.Create(GetJSONContent(contentObject)));
    }
    /// <summary>
    /// Invokes read method on http service CRUD interface.
    /// </summary>
    /// <param name="id">Entity identifier for read operation.</param>
    /// <returns>Content object on successful operation response.</returns>
    public override T? Read(object id)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Read,
        Message = string.Format("HTTPController reading content ({0}) object.", id.ToString())
      });
      return GetCRUDSObjectResponse(HttpServiceClient.Read(id));
    }
    /// <summary>
    /// Invokes update method on http service CRUD interface.
    /// </summary>
    /// <param name="contentObject">Content object for update operation.</param>
    /// <returns>Content object on successful operation response.</returns>
    public override T? Update(T contentObject)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Update,
        Message = "HTTPController updating content object."
      });
      return GetCRUDSObjectResponse(HttpServiceClient.Update(GetJSONContent(contentObject)));
    }
    /// <summary>
    /// Invokes delete method on http service CRUD interface
    /// </summary>
    /// <param name="contentObject">Content object for delete operation.</param>
    /// <returns>Content object on successful operation response.</returns>
    public override T? Delete(T contentObject)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Delete,
        Message = "HTTPController deleting content object."
      });
      return GetCRUDSObjectResponse(HttpServiceClient.Delete(GetJSONContent(contentObject)));
    }
    /// <summary>
    /// Invokes list method on http service CRUD interface
    /// </summary>
    /// <param name="searchInput">Search input for list operation.</param>
    /// <returns>List of content object(s) on successful operation response.</returns>
    public override List<T>? List(SearchInput searchInput)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.List,
        Message = "HTTPController listing content objects."
      });
      // The search input is sent serialized as JSON in the body.
      return GetCRUDSListResponse(HttpServiceClient.List(GetJSONContent(searchInput)));
    } 
    #endregion
    #region[Methods]
    /// <summary>
    /// Invokes named target method on http service CRUD interface.
    /// </summary>
    /// <param name="target">Name of target method.</param>
    /// <returns>Content object response in json format. The content is unknown but readily available for parsing 
    /// in string source format.</returns>
    /// <exception cref="HttpRequestException">Method invocation was not Ok.</exception>
    public override object Method(string target)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Method,
        Message = string.Format("HTTPController invoking {0} method.", target)
      });
      // Posts with no body and blocks on Result; errors surface as an AggregateException rather
      // than an HttpRequestException.
      HttpResponseMessage result = HttpServiceClient.HttpClient.PostAsync(new Uri(string.Format("{0}{1}", ServiceBaseAddress, target)),
            null).Result;
      // Only 200 counts as success; any other status, 201 and 204 included, is treated as an
      // error.
      if (result.StatusCode == System.Net.HttpStatusCode.OK)
      {
        ReportMessage(new ActionMessage
        {
          MethodType = MethodType.Method,
          Message = string.Format("HTTPController invoking {0} method Ok.", target)
        });
        var responseContent = result.Content.ReadAsStringAsync().Result;
        // The object event carries the raw string.
        ReportObject(responseContent, new MethodEventArgs
        {
          MethodType = MethodType.Method,
          MethodInput = new MethodInput
          { 
            Target = target 
          }
        });
        return responseContent;
      }
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.Method,
        Message = string.Format("HTTPController invoking {0} method resulted in error.", target)
      });
      // Reports the error through the client's exception event before throwing, so listeners reset
      // their busy state even when the caller does not catch the exception.
      HttpServiceClient.NotifyHttpExceptionResponse(this, 
        new HttpResponseEventArgument(MethodType.Method, 
          string.Format("Request failed: {0}", result.StatusCode), null));
      throw new HttpRequestException(string.Format("Request failed: {0}", result.StatusCode));
    }
    /// <summary>
    /// Invokes target object method on http service CRUD interface.
    /// </summary>
    /// <param name="contentObject">The json content object for method operation.</param>
    /// <param name="target">Name of target method.</param>
    /// <returns>Content object (string) response in json format for parsing or other interoperability.</returns>
    /// <exception cref="HttpRequestException">Method invocation was not Ok.</exception>
    public override object MethodObject(object contentObject, string target)
    {
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.MethodObject,
        Message = string.Format("HTTPController invoking {0} content method.", target)
      });
      // The body is the object serialized as UTF-8 JSON, with content type application/json.
      HttpResponseMessage result = HttpServiceClient.HttpClient.PostAsync(new Uri(string.Format("{0}{1}", ServiceBaseAddress, target)),
            new StringContent(GetJSONContent(contentObject), Encoding.UTF8, "application/json")).Result;
      if (result.StatusCode == System.Net.HttpStatusCode.OK)
      {
        ReportMessage(new ActionMessage
        {
          MethodType = MethodType.MethodObject,
          Message = string.Format("HTTPController invoking {0} content method Ok.", target)
        });
        var responseContent = result.Content.ReadAsStringAsync().Result;
        ReportObject(responseContent, new MethodEventArgs
        {
          MethodType = MethodType.MethodObject,
          MethodInput = new MethodInput
          {
            Target = target
          }
        });
        return responseContent;
      }
      ReportMessage(new ActionMessage
      {
        MethodType = MethodType.MethodObject,
        Message = string.Format("HTTPController invoking {0} content method resulted in error.", target)
      });
      HttpServiceClient.NotifyHttpExceptionResponse(this,
        new HttpResponseEventArgument(MethodType.MethodObject,
          string.Format("Request failed: {0}", result.StatusCode), null));
      throw new HttpRequestException(string.Format("Request failed: {0}", result.StatusCode));
    }
    #endregion
  }
}
