/*
 * Tests the HTTP clients and controllers of the Standard namespace against the example web site.
 * The raw client is driven with JSON text. The HTTPController, HttpClientController and
 * HttpEmptyClientController are driven with Item objects. Watch attaches one handler to each
 * controller event and writes one line per event into a shared list, and each test compares that
 * list with the calls it made and the failures it provoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Backend;
using Newtonsoft.Json.Linq;
using PrileTor.ICRUDS.Standard;
using PrileTor.ICRUDS.Standard.Controller;
using PrileTor.ICRUDS.Standard.CRUDS;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Part 001's HTTP clients and controllers against examples/Web.
    /// </summary>
    [Collection("Web")]
    public class StandardHttpTests
    {
        private readonly Uri site;

        public StandardHttpTests(WebSite webSite)
        {
            site = new Uri(webSite.Address);
        }

        /// <summary>
        /// Content events give the method and the name, or "null". List events give the method and
        /// a count. Object events give the method and its target. Errors give the failing field,
        /// and exceptions give their message.
        /// </summary>
        private static List<string> Watch(CRUDController<Item> controller)
        {
            var seen = new List<string>();
            controller.OnContentObject += (o, a) => seen.Add(a.MethodType + " " + (o == null ? "null" : o.Name));
            controller.OnContentObjectList += (o, a) => seen.Add(a.MethodType + " " + o.Count);
            controller.OnObject += (o, a) => seen.Add(a.MethodType + " " + a.MethodInput.Target);
            controller.OnError += (o, a) => seen.Add("error " + ((ErrorObject[])o).Single().field);
            controller.OnExceptionObject += (o, a) => seen.Add("exception " + o);
            return seen;
        }

        [Fact]
        public void HttpServiceClientSendsRawJsonAndReportsResponses()
        {
            var client = new HttpServiceClient(site.Host, site.Port.ToString(), "items", false);
            var responses = new List<MethodType>();
            client.OnHttpResponse += (source, argument) => responses.Add(argument.MethodType);
            int id = (int)JObject.Parse(client.Create("{\"Name\":\"raw\"}"))["content"]["Id"];
            // This client's Read takes the int key, not text.
            Assert.Equal("raw", (string)JObject.Parse(client.Read(id))["content"]["Name"]);
            Assert.Contains(JObject.Parse(client.List("{}"))["contents"], item => (int)item["Id"] == id);
            // Only successful responses are recorded here; the exception event is not subscribed.
            Assert.Equal(new[] { MethodType.Create, MethodType.Read, MethodType.List }, responses.ToArray());
        }

        [Fact]
        public void HTTPControllerTypedCallsMethodsAndFailures()
        {
            var controller = new HTTPController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false);
            var seen = Watch(controller);
            var created = controller.Create(new Item { Name = "typed" });
            Assert.Equal("typed", controller.Read(created.Id).Name);
            Assert.Equal("typed2", controller.Update(new Item { Id = created.Id, Name = "typed2" }).Name);
            Assert.Contains(controller.List(new SearchInput()), item => item.Id == created.Id);
            Assert.Equal(created.Id, controller.Delete(new Item { Id = created.Id, Name = "typed2" }).Id);
            Assert.Equal(JTokenType.Array, JObject.Parse((string)controller.Method("list"))["contents"].Type);
            Assert.Equal("method", (string)JObject.Parse((string)controller.MethodObject(new Item { Name = "method" }, "create"))["content"]["Name"]);
            Assert.Throws<HttpRequestException>(() => controller.Method("missing"));
            // List entries are cut down to "List" because their counts depend on rows left by
            // other tests.
            Assert.Equal(new[] { "Create typed", "Read typed", "Update typed2", "List", "Delete typed2", "Method list", "MethodObject create", "exception Request failed: NotFound" },
                seen.Select(s => s.StartsWith("List ") ? "List" : s));
        }

        [Fact]
        public void HttpClientControllerTypedCallsWTargetAndErrors()
        {
            var controller = new HttpClientController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false);
            var seen = Watch(controller);
            var created = controller.Create(new Item { Name = "client" });
            Assert.Equal("client", controller.Read(created.Id.ToString()).Name);
            Assert.Contains(controller.List(new SearchInput()), item => item.Id == created.Id);
            controller.Create(new Item { Name = "" });
            // An unknown method makes the site answer NotFound. This shows up both as an exception
            // thrown to the caller and as the exception event.
            Assert.Throws<HttpRequestException>(() => controller.MethodObject(new Item(), "missing"));
            // The event reports "create" as the target, yet the later Read of the same Id returns
            // the new name.
            controller.MethodObject(new Item { Id = created.Id, Name = "targeted" }, "create:Update");
            Assert.Equal(new[] { "Create client", "Read client", "error Name", "exception Request failed: NotFound", "MethodObject create" }, seen.Where(s => !s.StartsWith("List ")));
            Assert.Equal("targeted", controller.Read(created.Id).Name);
            // A later Create still gets a larger Id than the first record created in this test.
            Assert.True(controller.Create(new Item { Name = "after" }).Id > created.Id);
        }

        [Fact]
        public void TheEmptyClientReadsWithAGetAndTheSiteHasNoGetRouteForTheRest()
        {
            var controller = new HttpEmptyClientController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false);
            var seen = new List<string>();
            controller.OnContentObject += (o, a) => seen.Add(a.MethodType + " " + (o == null ? "null" : o.Name));
            // A Read with no arguments returns null and still raises the content event, which
            // shows "Read null".
            Assert.Null(controller.Read());
            Assert.Equal(new[] { "Read null" }, seen);
            // Create and List without input both throw.
            Assert.ThrowsAny<Exception>(() => controller.Create());
            Assert.ThrowsAny<Exception>(() => controller.List());
        }
    }
}
