/*
 * Exercises the standard WCF clients and controllers against a backend server started on a free
 * port for each test, over basic HTTP and, in one test, over net.tcp. The constructor empties the
 * static ItemService.Rows before starting the server, so each test counts items from zero. The Of
 * helpers attach an Events recorder to a client's or controller's message and result events. Each
 * background call is followed by events.Wait before the next one, and the tests read Result, Args,
 * Seen and Messages from the recorder to compare results and event sequences in call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Backend;
using PrileTor.ICRUDS.Standard;
using PrileTor.ICRUDS.Standard.Controller;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Part 001's WCF clients and controllers against examples/Backend's Standard service.
    /// </summary>
    [Collection("Web")]
    public class StandardWcfClientTests : IDisposable
    {
        private readonly string port = Loopback.FreePort();
        private readonly BackendServer server;
        private readonly string address;

        public StandardWcfClientTests()
        {
            // Rows is static and outlives each server, so it is cleared before this test's server
            // starts; the counts asserted below depend on that.
            ItemService.Rows.Clear();
            server = new BackendServer("http.basic", port);
            server.StartServices();
            address = "http://127.0.0.1:" + port + "/standard/items";
        }

        public void Dispose()
        {
            server.StopServices();
        }

        /// <summary>
        /// Uses a default BasicHttpBinding at this server's standard/items address; the contract
        /// type C selects blocking, background or Begin/End calls.
        /// </summary>
        private ChannelFactory<C> Factory<C>()
        {
            return new ChannelFactory<C>(new BasicHttpBinding(), address);
        }

        /// <summary>
        /// Each result event is tagged with its event name, so the tests can compare the order of
        /// events.
        /// </summary>
        private static Events Of(AbstractServiceClient<Item> client)
        {
            var events = new Events();
            client.OnMessage += events.Message;
            client.OnObject += (o, a) => events.Done("OnObject", o, a);
            client.OnContentObject += (o, a) => events.Done("OnContentObject", o, a);
            client.OnContentObjectList += (o, a) => events.Done("OnContentObjectList", o, a);
            return events;
        }

        /// <summary>
        /// Controllers also raise OnExceptionObject, so failures reported there are recorded as
        /// well.
        /// </summary>
        private static Events Of(CRUDController<Item> controller)
        {
            var events = new Events();
            controller.OnMessage += events.Message;
            controller.OnObject += (o, a) => events.Done("OnObject", o, a);
            controller.OnExceptionObject += (o, a) => events.Done("OnExceptionObject", o, a);
            controller.OnContentObject += (o, a) => events.Done("OnContentObject", o, a);
            controller.OnContentObjectList += (o, a) => events.Done("OnContentObjectList", o, a);
            return events;
        }

        [Fact]
        public void ClientsBlockingBackgroundAndBeginEndCalls()
        {
            var client = new WCFServiceClient<Item>(Factory<IWCFService<Item>>(), "Item");
            // Blocking calls return their answer directly; the new id is used by the rest of this
            // test.
            int id = client.Create(new Item { Name = "standard" }).Id;
            Assert.Equal("standard", client.Read(id).Name);
            // ListTotal is 1 because the table was emptied before this single Create.
            Assert.Equal(1, client.MethodSearchObject(new SearchInput(), "ListTotal"));
            var events = Of(client);
            client.UpdateAsync(new Item { Id = id, Name = "background" });
            Assert.Equal("background", ((Item)events.Wait().Result).Name);
            // A background update reports UpdateAsync when sent, then UpdateCallBack when its
            // answer returns.
            Assert.Equal(new[] { MethodType.UpdateAsync, MethodType.UpdateCallBack }, events.Messages.Cast<MethodType>().ToArray());
            client.ListAsync(new SearchInput());
            Assert.Equal(id, ((List<Item>)events.Wait().Result).Single().Id);
            client.MethodAsync("Count");
            Assert.Equal(1, events.Wait().Result);
            // A non-numeric key makes the call fail; the failure still arrives on OnContentObject,
            // with Args.Exception set.
            client.ReadAsync("not a number");
            Assert.True(events.Wait().Args.Exception);
            // One entry per background call, in order: update, list, method and the failed read.
            Assert.Equal(new[] { "OnContentObject", "OnContentObjectList", "OnObject", "OnContentObject" }, events.Seen);
            var asyncClient = new WCFServiceClient<Item>(Factory<IWCFServiceAsync<Item>>(), "Item");
            // The Begin/End read sees the name written by the earlier background update.
            Assert.Equal("background", asyncClient.EndRead(asyncClient.BeginRead(id, null, null)).Name);
            Assert.Equal(1, asyncClient.EndMethodSearchObject(asyncClient.BeginMethodSearchObject(new SearchInput(), "ListTotal", null, null)));
            // A plain ServiceClient on the same server deletes the item and answers it with its
            // id.
            var plain = new ServiceClient<Item>(Factory<IService<Item>>(), "Item");
            Assert.Equal(id, plain.Delete(new Item { Id = id }).Id);
            client.Disconnect();
            asyncClient.Disconnect();
        }

        [Fact]
        public void ControllerModesReachTheControllerEvents()
        {
            // Five controllers, built from an address or from a factory with different flag
            // combinations, create into the same table in turn.
            var controllers = new CRUDController<Item>[]
            {
                new ServiceController<Item>("http", "127.0.0.1", port, "standard/items", "Item", false, true),
                new ServiceController<Item>(Factory<IService<Item>>(), "Item", false, true),
                new WCFServiceController<Item>("http", "127.0.0.1", port, "standard/items", "Item", false, true),
                new WCFServiceController<Item>("http", "127.0.0.1", port, "standard/items", "Item", false, false, true),
                new WCFServiceController<Item>(Factory<IWCFService<Item>>(), "Item", true, false),
            };
            for (int i = 0; i < controllers.Length; i++)
            {
                var events = Of(controllers[i]);
                controllers[i].Create(new Item { Name = "mode " + i });
                Assert.Equal("mode " + i, ((Item)events.Wait().Result).Name);
                Assert.NotEqual(default(MethodType), events.Messages.Cast<MethodType>().First());
                controllers[i].Method("Count");
                // Each pass adds one item and none is deleted, so Count answers the pass number
                // plus one, reaching 5 on the last pass.
                Assert.Equal(i + 1, events.Wait().Result);
                controllers[i].Read("not a number");
                Assert.True(events.Wait().Args.Exception);
                // Args.ExceptionMessage must carry text for the failed read, not just the flag.
                Assert.False(string.IsNullOrEmpty(events.Args.ExceptionMessage));
            }
            var wcf = (WCFServiceController<Item>)controllers[2];
            var wcfEvents = Of(wcf);
            wcf.MethodSearchObject(new SearchInput(), "ListTotal");
            // Five items exist after the loop, so ListTotal over an empty search answers 5.
            Assert.Equal(5, wcfEvents.Wait().Result);
        }

        /// <summary>
        /// Under Mono a streamed net.tcp channel answers one call, so each call gets its own controller.
        /// </summary>
        [Fact]
        public void TheTCPControllerCallsTheServiceOverNetTcp()
        {
            // The TCP controllers dial the port passed last to the server.
            string tcpPort = Loopback.FreePort();
            var tcpServer = new BackendServer("net.tcp", Loopback.FreePort(), tcpPort);
            tcpServer.StartServices();
            try
            {
                // A blocking TCPController returns the created item directly, giving the id for
                // the background read.
                int id = new TCPController<Item>("127.0.0.1", tcpPort, "standard/items", serviceTitle: "Item", secured: false).Create(new Item { Name = "tcp" }).Id;
                var background = new TCPController<Item>("127.0.0.1", tcpPort, "standard/items", serviceTitle: "Item", secured: false, asynchronous: true);
                var events = Of(background);
                background.Read(id);
                Assert.Equal("tcp", ((Item)events.Wait().Result).Name);
                // The asynchronous read reports Read, then ReadAsync, then ReadCallBack.
                Assert.Equal(new[] { MethodType.Read, MethodType.ReadAsync, MethodType.ReadCallBack }, events.Messages.Cast<MethodType>().ToArray());
                // A fresh controller and recorder are used, so Seen holds only the method call's
                // event.
                background = new TCPController<Item>("127.0.0.1", tcpPort, "standard/items", serviceTitle: "Item", secured: false, asynchronous: true);
                events = Of(background);
                background.Method("Count");
                Assert.Equal(1, events.Wait().Result);
                // After the single create, Count answers 1, and the result arrives only through
                // OnObject.
                Assert.Equal("OnObject", events.Seen.Single());
            }
            finally
            {
                // The TCP server stops even if an assertion fails; the HTTP server from the
                // constructor is stopped in Dispose.
                tcpServer.StopServices();
            }
        }
    }
}
