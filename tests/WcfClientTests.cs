/*
 * Tests the WCF clients and controllers over basic HTTP against a backend server on a free
 * loopback port at the /items address. The server is started and the shared rows are emptied for
 * each test. Coverage spans blocking calls, background calls with progress messages and failures,
 * Begin/End pairs, controller modes built from an address or a factory, and constructors that
 * refuse a blocking mode. Each background call is awaited through the Events recorder before the
 * next one is issued, so results and recorded event names line up with the order of calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Backend;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.Controller;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// The 005 WCF clients and controllers against examples/Backend's server on a free loopback port.
    /// </summary>
    [Collection("Web")]
    public class WcfClientTests : IDisposable
    {
        private readonly string port = Loopback.FreePort();
        private readonly BackendServer server;
        private readonly string address;

        public WcfClientTests()
        {
            // Rows is shared across servers; clearing it lets every test start from an empty
            // table, which the expected counts rely on.
            ItemService.Rows.Clear();
            server = new BackendServer("http.basic", port);
            server.StartServices();
            address = "http://127.0.0.1:" + port + "/items";
        }

        public void Dispose()
        {
            server.StopServices();
        }

        /// <summary>
        /// The contract type C decides what the channel speaks: blocking, background or Begin/End.
        /// </summary>
        private ChannelFactory<C> Factory<C>()
        {
            return new ChannelFactory<C>(new BasicHttpBinding(), address);
        }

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
        /// Controllers can also report failures through OnExceptionObject, so that event is
        /// recorded too.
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
        public void ServiceClientBlockingCalls()
        {
            // Each call on this client returns its answer directly, and no events are used.
            var client = new ServiceClient<Item>(Factory<IService<Item>>(), "Item");
            int id = client.Create(new Item { Name = "blocking" }).Id;
            Assert.Equal("blocking", client.Read(id).Name);
            Assert.Equal("changed", client.Update(new Item { Id = id, Name = "changed" }).Name);
            Assert.Equal(new[] { id }, client.List(new SearchInput()).Select(i => i.Id));
            Assert.Equal(1, client.Method("Count"));
            // CountNamed takes a name as its argument; after the update, exactly one item is named
            // "changed".
            Assert.Equal(1, client.MethodObject("changed", "CountNamed"));
            Assert.Equal(id, client.Delete(new Item { Id = id }).Id);
            client.Disconnect();
        }

        [Fact]
        public void BackgroundCallsReportResultsProgressAndFailures()
        {
            var client = new WCFServiceClient<Item>(Factory<IWCFService<Item>>(), "Item");
            var events = Of(client);
            client.CreateAsync(new Item { Name = "background" });
            var created = (Item)events.Wait().Result;
            // Args names the call CreateAsync, while the messages run CreateAsync then
            // CreateCallBack.
            Assert.Equal(MethodType.CreateAsync, events.Args.MethodType);
            Assert.Equal(new[] { MethodType.CreateAsync, MethodType.CreateCallBack }, events.Messages.Cast<MethodType>().ToArray());
            client.ListAsync(new SearchInput());
            Assert.Equal(created.Id, ((List<Item>)events.Wait().Result).Single().Id);
            client.MethodAsync("Count");
            Assert.Equal(1, events.Wait().Result);
            // MethodInput carries the target name sent with the call.
            Assert.Equal("Count", events.Args.MethodInput.Target);
            client.MethodSearchObjectAsync(new SearchInput(), "ListTotal");
            Assert.Equal(MethodType.MethodSearchObjectAsync, events.Wait().Args.MethodType);
            Assert.Equal(1, events.Result);
            client.ReadAsync("not a number");
            Assert.True(events.Wait().Args.Exception);
            // A failed read reports a null result together with the exception flag.
            Assert.Null(events.Result);
            // A generic method call fails the same way when it targets Read with a non-numeric
            // key.
            client.MethodObjectAsync("not a number", "Read");
            Assert.True(events.Wait().Args.Exception);
            // Six calls give six event names in order: create, list, method, search-object method,
            // failed read and failed method call. The failed read comes through OnContentObject,
            // and the failed generic call through OnObject.
            Assert.Equal(new[] { "OnContentObject", "OnContentObjectList", "OnObject", "OnObject", "OnContentObject", "OnObject" }, events.Seen);
            client.Disconnect();
        }

        [Fact]
        public void BeginEndCallsReachTheService()
        {
            var client = new WCFServiceClient<Item>(Factory<IWCFServiceAsync<Item>>(), "Item");
            // Each Begin gets no callback or state and is ended at once, so End blocks until the
            // answer arrives.
            var created = client.EndCreate(client.BeginCreate(new Item { Name = "begun" }, null, null));
            Assert.Equal("begun", client.EndRead(client.BeginRead(created.Id, null, null)).Name);
            Assert.Equal(1, client.EndMethod(client.BeginMethod("Count", null, null)));
            Assert.Equal(1, client.EndMethodSearchObject(client.BeginMethodSearchObject(new SearchInput(), "ListTotal", null, null)));
            // A ServiceClient can be built on the Begin/End contract without a title.
            var plain = new ServiceClient<Item>(Factory<IServiceAsync<Item>>());
            Assert.Equal(created.Id, plain.EndList(plain.BeginList(new SearchInput(), null, null)).Single().Id);
            client.Disconnect();
            plain.Disconnect();
        }

        [Fact]
        public void ServiceControllerModesReachTheControllerEvents()
        {
            var controllers = new CRUDController<Item>[]
            {
                new ServiceController<Item>("http", "127.0.0.1", port, "items", "Item", false, true),
                new ServiceController<Item>("http", "127.0.0.1", port, "/items", "Item", false, false, true),
                new ServiceController<Item>(Factory<IService<Item>>(), "Item", true, false),
                new ServiceController<Item>(Factory<IService<Item>>(), "Item", false, true),
                new ServiceController<Item>(Factory<IServiceAsync<Item>>(), "Item", true),
            };
            // The method type each controller reports its creation under, in array order.
            // Controllers reporting CreateAsync also send CreateCallBack among their messages, and
            // those reporting CreateCallBack send BeginCreate.
            var callBacks = new[] { MethodType.CreateCallBack, MethodType.CreateAsync, MethodType.CreateCallBack, MethodType.CreateAsync, MethodType.CreateCallBack };
            for (int i = 0; i < controllers.Length; i++)
            {
                var events = Of(controllers[i]);
                // In these modes Create returns null at once, and the created item arrives only
                // through the events.
                Assert.Null(controllers[i].Create(new Item { Name = "mode " + i }));
                Assert.Equal("mode " + i, ((Item)events.Wait().Result).Name);
                Assert.Equal(callBacks[i], events.Args.MethodType);
                Assert.Contains(callBacks[i] == MethodType.CreateAsync ? MethodType.CreateCallBack : MethodType.BeginCreate, events.Messages.Cast<MethodType>());
                controllers[i].Method("Count");
                // Each pass adds one item, so Count equals the pass number plus one.
                Assert.Equal(i + 1, events.Wait().Result);
                controllers[i].Read("not a number");
                Assert.True(events.Wait().Args.Exception);
                // Controllers that report CreateAsync deliver the failed read on OnContentObject;
                // the rest deliver it on OnExceptionObject.
                Assert.Equal(callBacks[i] == MethodType.CreateAsync ? "OnContentObject" : "OnExceptionObject", events.Seen.Last());
            }
        }

        [Fact]
        public void WCFServiceControllerModesReachTheControllerEvents()
        {
            // Two controllers are built from the address, and two from factories, one of those on
            // the Begin/End contract.
            var controllers = new WCFCRUDController<Item>[]
            {
                new WCFServiceController<Item>("http", "127.0.0.1", port, "items", "Item", false, true),
                new WCFServiceController<Item>("http", "127.0.0.1", port, "items", "Item", false, false, true),
                new WCFServiceController<Item>(Factory<IWCFService<Item>>(), "Item", true, false),
                new WCFServiceController<Item>(Factory<IWCFServiceAsync<Item>>(), "Item", true),
            };
            for (int i = 0; i < controllers.Length; i++)
            {
                var events = Of(controllers[i]);
                controllers[i].Create(new Item { Name = "wcf " + i });
                Assert.Equal("wcf " + i, ((Item)events.Wait().Result).Name);
                controllers[i].MethodSearchList(new SearchInput(), "List");
                // List sees every item created so far, i + 1 on pass i.
                Assert.Equal(i + 1, ((List<Item>)events.Wait().Result).Count);
                // The keyword "wcf 0" finds the first pass's item on every pass.
                controllers[i].MethodSearch(new SearchInput { keyword = "wcf 0" }, "Named");
                Assert.Equal("wcf 0", ((Item)events.Wait().Result).Name);
                controllers[i].MethodObject("not a number", "Read");
                Assert.True(events.Wait().Args.Exception);
            }
        }

        [Fact]
        public void TheAsynchronousControllersRefuseBlockingMode()
        {
            // With only two flags, both false, each constructor throws; every working controller
            // above passes at least one true flag.
            Assert.ThrowsAny<Exception>(() => new ServiceController<Item>("http", "127.0.0.1", port, "items", "Item", false, false));
            Assert.ThrowsAny<Exception>(() => new WCFServiceController<Item>(Factory<IWCFService<Item>>(), "Item", false, false));
        }
    }
}
