/*
 * Tests CRUDProcessor, CRUDView and ObserverObject with three controller kinds. Two of them talk
 * to a BackendServer that each test instance starts on a free port and stops in Dispose. The HTTP
 * controller talks to the example web site instead. Calls go through Run, which waits for the
 * processor's OnViewModel event before the view model is inspected. Later tests cover failures,
 * server-side validation errors, data-bound properties, result parsing by ResponseType and the
 * view model's commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Backend;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.Model;
using PrileTor.ICRUDS.Processor;
using PrileTor.ICRUDS.Views;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// CRUDProcessor, CRUDView and ObserverObject of 005 against examples/Backend and examples/Web.
    /// </summary>
    [Collection("Web")]
    public class ProcessorTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new instance, so every test has its own port and server.
        /// </summary>
        private readonly string wcfPort = Loopback.FreePort();
        private readonly BackendServer server;
        private readonly Uri site;

        public ProcessorTests(WebSite webSite)
        {
            site = new Uri(webSite.Address);
            server = new BackendServer("http.basic", wcfPort);
            server.StartServices();
        }

        public void Dispose()
        {
            server.StopServices();
        }

        private CRUDProcessor<Item> Processor(ControllerType type, ObserverObject<Item> viewModel, string service = "items")
        {
            return type == ControllerType.HttpClientController
                ? new CRUDProcessor<Item>("http", site.Host, site.Port.ToString(), service, "Item", false, type, viewModel)
                : new CRUDProcessor<Item>("http", "127.0.0.1", wcfPort, service, "Item", false, type, viewModel);
        }

        /// <summary>
        /// Runs a call and waits until the processor has reported the view model.
        /// </summary>
        private static void Run(CRUDProcessor<Item> processor, Action call)
        {
            // The handler is attached before the call so that a report raised during the call is
            // not missed.
            var done = new ManualResetEventSlim();
            CRUDProcessor<Item>.ViewModelDelegate handler = (model, args) => done.Set();
            processor.OnViewModel += handler;
            try
            {
                call();
            }
            catch (Exception)
            {
            }
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no view model reported");
            // Detached so that a later Run on the same processor does not also set this event.
            processor.OnViewModel -= handler;
        }

        [Theory]
        [InlineData(ControllerType.ServiceController)]
        [InlineData(ControllerType.WCFServiceController)]
        [InlineData(ControllerType.HttpClientController)]
        public void TheViewModelFollowsEachCallAndItsResult(ControllerType type)
        {
            var viewModel = new ObserverObject<Item>();
            var processing = new List<bool>();
            // Records Processing on each change. A call is expected to set it to true and then
            // back to false.
            viewModel.PropertyChanged += (sender, args) => { if (args.PropertyName == "Processing") processing.Add(viewModel.Processing); };
            var processor = Processor(type, viewModel);
            Run(processor, () => processor.Create(new Item { Name = "processed" }));
            Assert.Equal(new[] { true, false }, processing);
            Assert.Equal("content", viewModel.GetStatus());
            int id = viewModel.GetContent().Id;
            // The HTTP controller takes the key as text, while the other controllers take the int.
            object key = type == ControllerType.HttpClientController ? (object)id.ToString() : id;
            Run(processor, () => processor.Read(key));
            Assert.Equal("processed", viewModel.GetContent().Name);
            Run(processor, () => processor.Update(new Item { Id = id, Name = "again" }));
            Assert.Equal("again", viewModel.GetContent().Name);
            Run(processor, () => processor.List(new SearchInput()));
            Assert.Equal("list", viewModel.GetStatus());
            Assert.Contains(viewModel.GetContentsList(), item => item.Id == id);
            Run(processor, () => processor.Delete(new Item { Id = id, Name = "again" }));
            Assert.Equal(id, viewModel.GetContent().Id);
            // The HTTP site serves a "list" method, while the backend exposes "Count"; either way
            // the result lands in the view model's object slot.
            Run(processor, () => processor.Method(type == ControllerType.HttpClientController ? "list" : "Count"));
            Assert.Equal("object", viewModel.GetStatus());
            Assert.NotNull(viewModel.GetObject());
            Assert.False(viewModel.GetProcessing());
            Assert.Null(viewModel.GetErrors());
        }

        [Theory]
        [InlineData(ControllerType.WCFServiceController)]
        [InlineData(ControllerType.HttpClientController)]
        public void AFailingCallEndsWithTheErrorShownAndProcessingFalse(ControllerType type)
        {
            var viewModel = new ObserverObject<Item>();
            // For HTTP the "nothing" path makes the read fail. The WCF case uses "items" but
            // passes a key that is not a number.
            var processor = Processor(type, viewModel, type == ControllerType.HttpClientController ? "nothing" : "items");
            Run(processor, () => processor.Read("not a number"));
            Assert.False(viewModel.GetProcessing());
            Assert.Equal("exception", viewModel.GetStatus());
            // The failure becomes a single error whose defaultMessage is not empty.
            Assert.False(string.IsNullOrEmpty(viewModel.GetErrors().Single().defaultMessage));
        }

        [Fact]
        public void BoundStateFollowsProcessingAndAContentMethodOverHttpFailsBeforeTheViewModelIsBusy()
        {
            var viewModel = new ObserverObject<Item>();
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            var processor = Processor(ControllerType.HttpClientController, viewModel);
            // Over HTTP, MethodContent throws InvalidCastException before the view model changes
            // at all, as the empty list of changes shows.
            Assert.Throws<InvalidCastException>(() => processor.MethodContent(new Item { Name = "x" }, "create"));
            Assert.Empty(changed);
            Run(processor, () => processor.Create(new Item { Name = "bound" }));
            // One successful create reports "Normal" as changed twice.
            Assert.Equal(2, changed.Count(name => name == "Normal"));
            // Status is read through TypeDescriptor, the way a data binding would see it.
            Assert.Equal("content", TypeDescriptor.GetProperties(viewModel)["Status"].GetValue(viewModel));
        }

        [Fact]
        public void ServerErrorsReplaceTheViewModelsErrors()
        {
            var viewModel = new ObserverObject<Item>();
            var processor = Processor(ControllerType.HttpClientController, viewModel);
            // An empty Name is rejected by the site. The status becomes "error", and the server's
            // single Name error is now the view model's only error.
            Run(processor, () => processor.Create(new Item { Name = "" }));
            Assert.Equal("error", viewModel.GetStatus());
            Assert.Equal("Name", viewModel.GetErrors().Single().field);
        }

        [Fact]
        public void TheViewParsesMethodResultsByResponseType()
        {
            var viewModel = new ObserverObject<Item>();
            var view = new CRUDView<Item>(new HttpClientController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false), ControllerType.HttpClientController, viewModel);
            // "list" is marked as a list response, so its result fills the contents list and
            // raises OnListViewModel. "create" is not marked, and its result goes to the content.
            view.ResponseTypes.Add(new ResponseType { TargetMethod = "list", IsListResponse = true });
            view.ResponseTypes.Add(new ResponseType { TargetMethod = "create" });
            var raised = new List<string>();
            view.OnListViewModel += (list, args) => raised.Add("list");
            view.OnObjectViewModel += (content, args) => raised.Add("object");
            view.MethodObject(new Item { Name = "viewed" }, "Create");
            Assert.Equal("viewed", viewModel.GetContent().Name);
            view.Method("list");
            Assert.Contains(viewModel.GetContentsList(), item => item.Name == "viewed");
            // Only one event of each kind is expected, in call order.
            Assert.Equal(new[] { "object", "list" }, raised);
            Assert.False(viewModel.GetProcessing());
        }

        [Fact]
        public void TheViewModelsCommandsRunTheView()
        {
            var viewModel = new ObserverObject<Item>();
            // The view is not kept in a variable. The view model's commands reach it, as the
            // asserts below show.
            new CRUDView<Item>(new HttpClientController<Item>(site.Host, site.Port.ToString(), "items", serviceTitle: "Item", secured: false), ControllerType.HttpClientController, viewModel);
            viewModel.ContentModel = new Item { Name = "commanded" };
            viewModel.CreateCommand.Execute(null);
            int id = viewModel.GetContent().Id;
            // ReadCommand reads the key from ViewInput.Key, as text for the HTTP controller.
            // ContentModel is cleared so that only the read can refill the content.
            viewModel.ViewInput.Key = id.ToString();
            viewModel.ContentModel = null;
            viewModel.ReadCommand.Execute(null);
            Assert.Equal("commanded", viewModel.GetContent().Name);
            viewModel.ContentModel = new Item { Id = id, Name = "updated" };
            viewModel.UpdateCommand.Execute(null);
            viewModel.ListCommand.Execute(null);
            Assert.Contains(viewModel.GetContentsList(), item => item.Name == "updated");
            // DeleteCommand removes the record just updated, so reading the same key afterward
            // leaves the content null.
            viewModel.DeleteCommand.Execute(null);
            viewModel.ReadCommand.Execute(null);
            Assert.Null(viewModel.GetContent());
        }

        [Fact]
        public void GetSearchInputCarriesTheFormsFieldsAndLists()
        {
            var input = new ViewInput { Keyword = "k", Size = 2, Page = 3 };
            input.keys = new List<SearchField> { new SearchField { field = "Id", value = "1" } };
            input.ascends = new List<string> { "Name" };
            // Keyword and Page are copied into the search input.
            var search = input.GetSearchInput();
            Assert.Equal("k", search.keyword);
            Assert.Equal(3, search.page);
            // The keys and ascends lists are passed on as the same instances, so later changes to
            // the form's lists also show in the search.
            Assert.Same(input.keys, search.keys);
            Assert.Same(input.ascends, search.ascends);
        }
    }
}
