/*
 * Tests the HTTP client and the typed HTTP controller against the example web site, whose address
 * comes from the shared WebSite fixture. The raw client is driven with JSON text, and the typed
 * controller with Thing objects. Each call's result is checked, together with the events raised
 * for it, including the error event for a rejected record and the exception event for a route that
 * does not exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.CRUDS;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Record type for the typed controller. Only the Id and Name properties are read back from
    /// responses.
    /// </summary>
    public class Thing
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The 005 HTTP client and controller against examples/Web.
    /// </summary>
    [Collection("Web")]
    public class HttpClientTests
    {
        private readonly Uri site;

        public HttpClientTests(WebSite webSite)
        {
            site = new Uri(webSite.Address);
        }

        /// <summary>
        /// Builds an unsecured controller for the given service path on the fixture's host and
        /// port. The serviceTitle is "Thing".
        /// </summary>
        private HttpClientController<Thing> Controller(string service = "items")
        {
            return new HttpClientController<Thing>(site.Host, site.Port.ToString(), service, serviceTitle: "Thing", secured: false);
        }

        [Fact]
        public void HttpServiceClientSendsRawJsonAndReportsResponses()
        {
            var client = new HttpServiceClient(site.Host, site.Port.ToString(), "items", false);
            var responses = new List<HttpResponseEventArgument>();
            client.OnHttpResponse += (source, argument) => responses.Add(argument);
            client.OnHttpExceptionResponse += (source, argument) => responses.Add(argument);
            // The raw client returns response bodies as strings. A single record sits under
            // "content" and a list under "contents", so each call's result is parsed with JObject.
            int id = (int)JObject.Parse(client.Create("{\"Name\":\"raw\"}"))["content"]["Id"];
            Assert.Equal("raw", (string)JObject.Parse(client.Read(id.ToString()))["content"]["Name"]);
            Assert.Equal("raw2", (string)JObject.Parse(client.Update("{\"Id\":" + id + ",\"Name\":\"raw2\"}"))["content"]["Name"]);
            Assert.Contains(JObject.Parse(client.List("{}"))["contents"], item => (int)item["Id"] == id);
            Assert.Equal(id, (int)JObject.Parse(client.Delete("{\"Id\":" + id + ",\"Name\":\"raw2\"}"))["content"]["Id"]);
            // OnHttpResponse and OnHttpExceptionResponse both feed the same list. The expected
            // five entries, in call order, show that no successful call raised the exception
            // event.
            Assert.Equal(new[] { MethodType.Create, MethodType.Read, MethodType.Update, MethodType.List, MethodType.Delete }, responses.Select(r => r.MethodType).ToArray());
            // A client for the path "nothing" has no route to reach. Its Read throws
            // HttpRequestException, and its exception event, the last entry in the list, carries
            // text starting "Request failed:".
            var missing = new HttpServiceClient(site.Host, site.Port.ToString(), "nothing", false);
            missing.OnHttpExceptionResponse += (source, argument) => responses.Add(argument);
            Assert.Throws<HttpRequestException>(() => missing.Read("1"));
            Assert.StartsWith("Request failed:", responses.Last().ResponseContent);
        }

        [Fact]
        public void HttpClientControllerTypedCallsAndEvents()
        {
            var controller = Controller();
            var seen = new List<string>();
            object methodResult = null;
            MethodEventArgs methodArgs = null;
            // OnContentObject can deliver null, so the handler writes "null" rather than reading
            // Name.
            controller.OnContentObject += (o, a) => seen.Add("content " + a.MethodType + " " + (o == null ? "null" : o.Name));
            controller.OnContentObjectList += (o, a) => seen.Add("list " + a.MethodType);
            controller.OnObject += (o, a) => { methodResult = o; methodArgs = a; };
            controller.OnError += (o, a) => seen.Add("error " + ((ErrorObject[])o).Single().field);
            controller.OnExceptionObject += (o, a) => seen.Add("exception " + a.Exception + " " + a.ExceptionMessage);
            var created = controller.Create(new Thing { Name = "typed" });
            Assert.True(created.Id > 0);
            Assert.Equal("typed", controller.Read(created.Id.ToString()).Name);
            Assert.Equal("typed2", controller.Update(new Thing { Id = created.Id, Name = "typed2" }).Name);
            Assert.Contains(controller.List(new SearchInput()), t => t.Id == created.Id);
            Assert.Equal(created.Id, controller.Delete(new Thing { Id = created.Id, Name = "typed2" }).Id);
            // A Thing with an empty Name is rejected by the site. It raises OnError with one
            // ErrorObject for the Name field and no content event, as the last expected entry
            // shows.
            controller.Create(new Thing { Name = "" });
            Assert.Equal(new[] { "content Create typed", "content Read typed", "content Update typed2", "list List", "content Delete typed2", "error Name" }, seen);
            // Method returns the raw response string and reports it through OnObject, not through
            // the content events. methodArgs is therefore set, while seen is left unchanged.
            Assert.Equal(JTokenType.Array, JObject.Parse((string)controller.Method("list"))["contents"].Type);
            Assert.Equal(MethodType.Method, methodArgs.MethodType);
            Assert.Equal("method", (string)JObject.Parse((string)controller.MethodObject(new Thing { Name = "method" }, "create"))["content"]["Name"]);
            Assert.Equal(MethodType.MethodObject, methodArgs.MethodType);
            // MethodInput.Target carries the method name passed to MethodObject.
            Assert.Equal("create", methodArgs.MethodInput.Target);
            Assert.Throws<HttpRequestException>(() => controller.Method("missing"));
            // For an unknown method the exception event reports Exception as True and a message
            // ending in the HTTP status name.
            Assert.Equal("exception True Request failed: NotFound", seen.Last());
        }
    }
}
