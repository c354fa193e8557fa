/*
 * Tests BackendServer, which publishes an "items" service and a "standard/items" service over WCF
 * with the chosen binding on a free port, and reports each step as a message. The tests check the
 * message sequence for publishing, closing, repeated starts, failed starts and unknown names. They
 * also check full CRUD and named-method calls through WCFServiceClient, a net.tcp channel, and the
 * address-building rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Backend;
using PrileTor.ICRUDS;
using Xunit;

namespace PrileTor.Tests
{
    [Collection("Web")]
    public class ServerTests
    {
        private static BackendServer Start(string bindingType, string port, List<string> messages)
        {
            // ItemService.Rows is static, so it is cleared to make ids start at 1 again. The
            // handler is attached before StartServices so that the publishing messages are
            // captured.
            ItemService.Rows.Clear();
            var server = new BackendServer(bindingType, port);
            server.OnMessageReporting += messages.Add;
            server.StartServices();
            return server;
        }

        [Fact]
        public void TheServerPublishesTheRepositoryOverBasicHttp()
        {
            string port = Loopback.FreePort();
            var messages = new List<string>();
            var server = Start("http.basic", port, messages);
            var factory = new ChannelFactory<IWCFService<Item>>(new BasicHttpBinding(), "http://127.0.0.1:" + port + "/items");
            var client = new WCFServiceClient<Item>(factory);
            try
            {
                // The expected messages join the address and the service name without a slash.
                Assert.Equal(new[] { "http://127.0.0.1:" + port + "items PUBLISHING", "ITEMS PUBLISHING OK", "http://127.0.0.1:" + port + "standard/items PUBLISHING", "STANDARDITEMS PUBLISHING OK" }, messages);
                var created = client.Create(new Item { Name = "first" });
                client.Create(new Item { Name = "second" });
                Assert.Equal(1, created.Id);
                Assert.Equal("first", client.Read(1).Name);
                Assert.Equal("renamed", client.Update(new Item { Id = 1, Name = "renamed" }).Name);
                Assert.Equal(new[] { "renamed", "second" }, client.List(new SearchInput()).Select(i => i.Name));
                // Methods are called by name on the repository: Count sees the two rows, and
                // CountNamed counts one row named "second".
                Assert.Equal(2, client.Method("Count"));
                Assert.Equal(1, client.MethodObject("second", "CountNamed"));
                Assert.Equal(3, client.MethodContent(new Item { Name = "third" }, "Create").Id);
                Assert.Equal("again", client.MethodContentList(new List<Item> { new Item { Id = 3, Name = "again" } }, "Renamed").Single().Name);
                Assert.Equal(2, client.MethodSearch(new SearchInput { keyword = "second" }, "Named").Id);
                // Page 2 with size 1 returns the second row, Id 2.
                Assert.Equal(new[] { 2 }, client.MethodSearchList(new SearchInput { size = 1, page = 2 }, "List").Select(i => i.Id));
                Assert.Equal(3, client.MethodSearchObject(new SearchInput(), "ListTotal"));
                // An unknown method name returns null instead of faulting.
                Assert.Null(client.MethodSearchObject(new SearchInput(), "Missing"));
                // Updating an Id that does not exist raises a FaultException. The next call on the
                // same client still works and gets Id 4.
                Assert.ThrowsAny<FaultException>(() => client.Update(new Item { Id = 9, Name = "unknown" }));
                Assert.Equal(4, client.Create(new Item { Name = "after" }).Id);
                Assert.Equal(1, client.Delete(new Item { Id = 1 }).Id);
                Assert.Null(client.Read(1));
            }
            finally
            {
                client.Disconnect();
                server.StopServices();
            }
            // The four closing messages follow the four publishing messages.
            Assert.Equal(new[] { "ITEMS CLOSING", "ITEMS CLOSING OK", "STANDARDITEMS CLOSING", "STANDARDITEMS CLOSING OK" }, messages.Skip(4));
        }

        [Fact]
        public void TheServerPublishesOverNetTcp()
        {
            string port = Loopback.FreePort();
            var server = Start("net.tcp", port, new List<string>());
            // The client binding uses no security and streamed transfer, which the server's
            // net.tcp binding is expected to match.
            var factory = new ChannelFactory<IWCFService<Item>>(new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.Streamed }, "net.tcp://127.0.0.1:" + port + "/items");
            try
            {
                Assert.Equal("tcp", factory.CreateChannel().Create(new Item { Name = "tcp" }).Name);
            }
            finally
            {
                factory.Abort();
                server.StopServices();
            }
        }

        [Fact]
        public void ASecondStartOfANameIsReportedAndNotRebuilt()
        {
            var messages = new List<string>();
            var server = Start("http.basic", Loopback.FreePort(), messages);
            server.StartServices();
            server.StopServices();
            // The second start reports that the service is already published. The last message
            // shows that the later stop still closes the second service.
            Assert.Equal("ITEMS ALREADY PUBLISHED", messages[5]);
            Assert.Equal("STANDARDITEMS CLOSING OK", messages.Last());
        }

        [Fact]
        public void AFailedOrStoppedServiceStartsAgainUnderItsName()
        {
            var messages = new List<string>();
            string port = Loopback.FreePort();
            // Holding the port makes the first publish of items fail. The port is released before
            // the next start.
            var taken = new TcpListener(IPAddress.Loopback, int.Parse(port));
            taken.Start();
            var server = Start("https.basic", port, messages);
            taken.Stop();
            Assert.Equal("ITEMS FAILED", messages[1]);
            server.StartServices();
            server.StopServices();
            server.StartServices();
            // Clients use plain http even though the binding type is https.basic; AddressRules
            // shows that only the secure flag adds the "s".
            var factory = new ChannelFactory<IWCFService<Item>>(new BasicHttpBinding(), "http://127.0.0.1:" + port + "/items");
            try
            {
                Assert.Equal("again", factory.CreateChannel().Create(new Item { Name = "again" }).Name);
            }
            finally
            {
                factory.Abort();
                server.StopServices();
            }
            // Two successful publishes of items are expected: the one after the failure and the
            // one after the stop.
            Assert.Equal(2, messages.Count(m => m == "ITEMS PUBLISHING OK"));
        }

        [Fact]
        public void StoppingAnUnknownNameDoesNothingAndStoppingAClosedNameDropsIt()
        {
            var messages = new List<string>();
            var server = new BackendServer("http.basic", Loopback.FreePort());
            server.OnMessageReporting += messages.Add;
            // Stopping before any start reports only CLOSING for each name.
            server.StopServices();
            Assert.Equal(new[] { "ITEMS CLOSING", "STANDARDITEMS CLOSING" }, messages);
            server.StartServices();
            server.StopServices();
            // A second stop reports ALREADY CLOSED for each name.
            server.StopServices();
            Assert.Equal(new[] { "ITEMS CLOSING", "ITEMS ALREADY CLOSED", "STANDARDITEMS CLOSING", "STANDARDITEMS ALREADY CLOSED" }, messages.Skip(messages.Count - 4));
        }

        [Theory]
        [InlineData("http")]
        [InlineData("custom.soap")]
        public void ABindingThatCannotBeBuiltIsReportedAsFailed(string bindingType)
        {
            var messages = new List<string>();
            Start(bindingType, Loopback.FreePort(), messages);
            // Publishing of items fails for the binding types "http" and "custom.soap".
            Assert.Equal("ITEMS FAILED", messages[1]);
        }

        [Fact]
        public void AddressRules()
        {
            var server = new BackendServer("http.basic", "1");
            // net.pipe takes no port, so the third argument becomes the path.
            Assert.Equal("net.pipe://127.0.0.1/items", server.GetAddress("net.pipe", "127.0.0.1", "items"));
            Assert.Equal("net.tcp://127.0.0.1:81", server.GetAddress("net.tcp", "127.0.0.1", "81", true));
            Assert.Equal("http://127.0.0.1:81", server.GetAddress("http.basic", "127.0.0.1", "81"));
            // The secure flag alone decides between http and https, whatever the binding name
            // says.
            Assert.Equal("https://127.0.0.1:81", server.GetAddress("http.basic", "127.0.0.1", "81", true));
            Assert.Equal("http://127.0.0.1:81", server.GetAddress("https.basic", "127.0.0.1", "81"));
            Assert.Equal("https://127.0.0.1:81", server.GetServiceAddress("custom.http", "127.0.0.1", "81", true));
            Assert.Equal("http://127.0.0.1:81", server.GetServiceAddress("custom.https", "127.0.0.1", "81"));
            // GetServiceAddress takes the scheme from the part after "custom.". The secure flag
            // adds "s" to http but leaves soap unchanged, and custom.https without the flag gives
            // plain http.
            Assert.Equal("soap://127.0.0.1:81", server.GetServiceAddress("custom.soap", "127.0.0.1", "81", true));
        }
    }
}
