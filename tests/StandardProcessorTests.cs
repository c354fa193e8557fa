/*
 * Drives a CRUDProcessor and a CRUDView over several controller kinds against a backend server and
 * the shared web site fixture. The checks cover whether an ObserverObject view model tracks each
 * call's object, list, status and error. xUnit builds a new instance for each test, so every test
 * starts its own BackendServer on a free loopback port in the constructor and stops it in Dispose.
 * Run wraps each processor call and blocks until the processor raises its view-model or object
 * event, which turns callbacks into sequential test steps. The last two tests check that CRUDView
 * sends a method result to its list or object event according to the registered response type, and
 * that ViewInput copies its form fields into search inputs.
 */
using System;
using System.Linq;
using System.Threading;
using Backend;
using PrileTor.ICRUDS.Standard;
using PrileTor.ICRUDS.Standard.Controller;
using PrileTor.ICRUDS.Standard.Model;
using PrileTor.ICRUDS.Standard.Processor;
using PrileTor.ICRUDS.Standard.Views;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Part 001's CRUDProcessor and CRUDView with ObserverObject against examples/Backend and examples/Web.
    /// </summary>
    [Collection("Web")]
    public class StandardProcessorTests : IDisposable
    {
        /// <summary>
        /// The port is chosen once per test instance and shared by the server start and every
        /// non-HTTP controller built in Controller.
        /// </summary>
        private readonly string wcfPort = Loopback.FreePort();
        private readonly BackendServer server;
        private readonly Uri site;

        /// <summary>
        /// The WebSite fixture comes from the "Web" collection; its address supplies the host and
        /// port for the HTTP controller, while the backend server is started here.
        /// </summary>
        public StandardProcessorTests(WebSite webSite)
        {
            site = new Uri(webSite.Address);
            server = new BackendServer("http.basic", wcfPort);
            server.StartServices();
        }

        public void Dispose()
        {
            server.StopServices();
        }

        /// <summary>
        /// Maps a ControllerType to a controller for the same "Item" service: HTTPController talks
        /// to the web site, while ServiceController and the fallback WCFServiceController talk to
        /// the backend server under standard/items. Any other type, HttpClientController included,
        /// falls through to the WCF controller.
        /// </summary>
        private CRUDController<Item> Controller(ControllerType type)
        {
            if (type == ControllerType.HTTPController)
                return new HTTPController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false);
            if (type == ControllerType.ServiceController)
                return new ServiceController<Item>("http", "127.0.0.1", wcfPort, "standard/items", "Item", false, false, true);
            return new WCFServiceController<Item>("http", "127.0.0.1", wcfPort, "standard/items", "Item", false, true);
        }

        /// <summary>
        /// Runs a call and waits until the processor has reported the view model or a method result.
        /// </summary>
        private static void Run(CRUDProcessor<Item> processor, Action call)
        {
            // Set by whichever event fires first; both handlers are attached before call() runs,
            // so an event raised during the call itself is not missed.
            var done = new ManualResetEventSlim();
            CRUDProcessor<Item>.ViewModelDelegate handler = (model, args) => done.Set();
            CRUDController<Item>.ObjectDelegate result = (content, args) => done.Set();
            processor.OnViewModel += handler;
            processor.OnObject += result;
            // Exceptions thrown by the call itself are swallowed, so failing inputs such as a
            // non-numeric id are judged only by what reaches the view model; if nothing is
            // reported, the wait below still fails the test.
            try
            {
                call();
            }
            catch (Exception)
            {
            }
            // The wait is bounded at twenty seconds; the handlers are then detached so that a
            // later Run does not count events from this call.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "nothing reported");
            processor.OnViewModel -= handler;
            processor.OnObject -= result;
        }

        [Theory]
        [InlineData(ControllerType.WCFServiceController)]
        [InlineData(ControllerType.ServiceController)]
        [InlineData(ControllerType.HTTPController)]
        public void TheViewModelFollowsEachCallItsResultAndItsFailure(ControllerType type)
        {
            var viewModel = new ObserverObject<Item>();
            var processor = new CRUDProcessor<Item>(Controller(type), type, viewModel);
            Run(processor, () => processor.Create(new Item { Name = "standard" }));
            Assert.False(viewModel.GetProcessingStatus());
            Assert.Equal("Ok", viewModel.GetStatus());
            // The created id is read back from the view model, which shows the processor stored
            // the server's answer there.
            int id = viewModel.GetObject().Id;
            Run(processor, () => processor.Update(new Item { Id = id, Name = "again" }));
            Assert.Equal("again", viewModel.GetObject().Name);
            var input = new ViewInput { Keyword = "again" };
            Run(processor, () => processor.List(input.GetWebInput()));
            Assert.Contains(viewModel.GetObjectsList(), item => item.Id == id);
            object methodResult = null;
            // This handler stays attached for the rest of the test, but its value is only checked
            // right after the Method call below.
            processor.OnObject += (content, args) => methodResult = content;
            // Over HTTP the method is named by its route "list", while the service controllers
            // call the service method "Count".
            Run(processor, () => processor.Method(type == ControllerType.HTTPController ? "list" : "Count"));
            Assert.NotNull(methodResult);
            Assert.False(viewModel.GetProcessingStatus());
            // Each controller kind gets one failing call: an unknown method name over HTTP, a key
            // that is not a number otherwise. Either way the view model must end in "Error", with
            // processing cleared and an exception message set.
            Run(processor, () => { if (type == ControllerType.HTTPController) processor.Method("missing"); else processor.Read("not a number"); });
            Assert.Equal("Error", viewModel.GetStatus());
            Assert.False(viewModel.GetProcessingStatus());
            Assert.False(string.IsNullOrEmpty(viewModel.GetException()));
        }

        [Fact]
        public void ServerErrorsReachTheViewModel()
        {
            var viewModel = new ObserverObject<Item>();
            // The empty Name makes the server reject the item, so the error text naming that field
            // must reach the view model.
            var processor = new CRUDProcessor<Item>(new HttpClientController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false), ControllerType.HttpClientController, viewModel);
            Run(processor, () => processor.Create(new Item { Name = "" }));
            Assert.Equal("Error", viewModel.GetStatus());
            Assert.Contains("Name", viewModel.GetException());
        }

        [Fact]
        public void TheViewRoutesMethodResultsByResponseType()
        {
            var viewModel = new ObserverObject<Item>();
            var view = new CRUDView<Item>(Controller(ControllerType.HTTPController), ControllerType.HTTPController, viewModel);
            // Only registered methods raise view-model events: "create" raises an object event,
            // "list" a list event because IsListResponse is set, and "upload" has no entry. With
            // calls made in that order, raised ends as "object list ".
            view.ResponseTypes.Add(new ResponseType { TargetMethod = "list", IsListResponse = true });
            view.ResponseTypes.Add(new ResponseType { TargetMethod = "create" });
            string raised = "";
            view.OnListViewModel += (list, args) => raised += "list ";
            view.OnObjectViewModel += (content, args) => raised += "object ";
            view.MethodObject(new Item { Name = "viewed" }, "create");
            view.Method("list");
            view.Method("upload");
            Assert.Equal("object list ", raised);
            // Unlike the HTTP view, the WCF view's object event is awaited with a timeout rather
            // than checked straight after the call.
            var wcfView = new CRUDView<Item>(Controller(ControllerType.WCFServiceController), ControllerType.WCFServiceController, viewModel);
            wcfView.ResponseTypes.Add(new ResponseType { TargetMethod = "Count" });
            var counted = new ManualResetEventSlim();
            wcfView.OnObjectViewModel += (content, args) => counted.Set();
            wcfView.Method("Count");
            Assert.True(counted.Wait(TimeSpan.FromSeconds(20)), "no view-model event");
        }

        [Fact]
        public void SearchAndWebInputCarryTheFormsFields()
        {
            // Size is set but only keyword and page are compared for both conversions; Keys must
            // reach the web input as the same list instance.
            var input = new ViewInput { Keyword = "k", Size = 2, Page = 3 };
            input.Keys = new System.Collections.Generic.List<SearchField> { new SearchField { field = "Id", value = "1" } };
            foreach (SearchInput search in new SearchInput[] { input.GetSearchInput(), input.GetWebInput() })
            {
                Assert.Equal("k", search.keyword);
                Assert.Equal(3, search.page);
            }
            Assert.Same(input.Keys, input.GetWebInput().keys);
        }
    }
}
