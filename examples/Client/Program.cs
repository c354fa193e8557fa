/*
 * Drives one create, read, update, list and delete round trip through four client stacks: the
 * CRUDS WCF and HttpClient controllers, and the Standard WCF and HTTP controllers. Each stack is
 * wrapped in a CRUDProcessor that reports into its own observer view model. The two Run overloads
 * adapt each view model's getters and each processor's calls to the shared RoundTrip. RoundTrip
 * issues one call at a time and waits on an AutoResetEvent, set by the processor's OnViewModel
 * event, before printing the view model. The idType argument decides whether ids go out as ints or
 * as strings.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.Model;
using PrileTor.ICRUDS.Processor;
using Standard = PrileTor.ICRUDS.Standard;

namespace Client
{
    /// <summary>
    /// Same contract namespace and name as the back end's Item, so WCF messages map onto this
    /// class.
    /// </summary>
    [DataContract(Namespace = "http://items.example/")]
    public class Item
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: the address of the WCF back end's service (examples/Backend, e.g. http://127.0.0.1:8733/items),
        /// of the MVC back end's (examples/Web, e.g. http://127.0.0.1:8780/items) and, optionally, of the
        /// Standard WCF service (default: standard/items beside the first).
        /// </summary>
        public static void Main(string[] args)
        {
            var wcf = new Uri(args[0]);
            var web = new Uri(args[1]);
            var standard = new Uri(args.Length > 2 ? args[2] : new Uri(wcf, "standard/items").ToString());

            var viewModel = new ObserverObject<Item>();
            // idType 0 makes this run send ids as int; the HttpClient run below passes "" so its
            // ids go as strings.
            Run("WCFServiceController", viewModel, new CRUDProcessor<Item>(new WCFServiceController<Item>(wcf.Scheme, wcf.Host, wcf.Port.ToString(), wcf.AbsolutePath, "Item", false, true), ControllerType.WCFServiceController, viewModel), 0);
            // A new view model for each run, so a printout shows no content or list left over from
            // the run before.
            viewModel = new ObserverObject<Item>();
            Run("HttpClientController", viewModel, new CRUDProcessor<Item>(new HttpClientController<Item>(web.Host, web.Port.ToString(), web.AbsolutePath, serviceTitle: "Item", secured: false), ControllerType.HttpClientController, viewModel), "");

            var standardViewModel = new Standard.Model.ObserverObject<Item>();
            Run("Standard WCFServiceController", standardViewModel, new Standard.Processor.CRUDProcessor<Item>(new Standard.Controller.WCFServiceController<Item>(standard.Scheme, standard.Host, standard.Port.ToString(), standard.AbsolutePath, "Item", false, true), Standard.Processor.ControllerType.WCFServiceController, standardViewModel), 0);
            standardViewModel = new Standard.Model.ObserverObject<Item>();
            // AbsolutePath keeps its slashes, as in "/items"; this controller alone gets the path
            // trimmed to "items".
            Run("Standard HTTPController", standardViewModel, new Standard.Processor.CRUDProcessor<Item>(new Standard.Controller.HTTPController<Item>(web.Host, web.Port.ToString(), web.AbsolutePath.Trim('/'), serviceTitle: "Item", secured: false), Standard.Processor.ControllerType.HTTPController, standardViewModel), "");
        }

        private static void Run(string title, ObserverObject<Item> viewModel, CRUDProcessor<Item> processor, object idType)
        {
            // Each OnViewModel event sets it, and each WaitOne in RoundTrip takes one signal and
            // resets it, so the steps advance one result at a time.
            var done = new AutoResetEvent(false);
            processor.OnViewModel += (model, eventArgs) => done.Set();
            RoundTrip(title, done, idType, () => viewModel.GetContent(),
                () => string.Format("status={0} processing={1} content={2} list={3} errors={4}", viewModel.GetStatus(), viewModel.GetProcessing(), Describe(viewModel.GetContent()),
                    viewModel.GetContentsList() == null ? "null" : string.Join(", ", viewModel.GetContentsList().Select(Describe)),
                    viewModel.GetErrors() == null ? "none" : string.Join(", ", viewModel.GetErrors().Select(e => e.field + ": " + e.defaultMessage))),
                item => processor.Create(item), id => processor.Read(id), item => processor.Update(item), () => processor.List(new SearchInput()), item => processor.Delete(item));
        }

        /// <summary>
        /// Same as the overload above, for the Standard view model, whose getters have other names
        /// and which reports an exception instead of field errors.
        /// </summary>
        private static void Run(string title, Standard.Model.ObserverObject<Item> viewModel, Standard.Processor.CRUDProcessor<Item> processor, object idType)
        {
            var done = new AutoResetEvent(false);
            processor.OnViewModel += (model, eventArgs) => done.Set();
            RoundTrip(title, done, idType, () => viewModel.GetObject(),
                () => string.Format("status={0} processing={1} content={2} list={3} exception={4}", viewModel.GetStatus(), viewModel.GetProcessingStatus(), Describe(viewModel.GetObject()),
                    viewModel.GetObjectsList() == null ? "null" : string.Join(", ", viewModel.GetObjectsList().Select(Describe)), viewModel.GetException()),
                item => processor.Create(item), id => processor.Read(id), item => processor.Update(item), () => processor.List(new Standard.SearchInput()), item => processor.Delete(item));
        }

        private static string Describe(Item item)
        {
            return item == null ? "null" : item.Id + " " + item.Name;
        }

        /// <summary>
        /// Creates, reads, updates, lists and deletes an item, printing the view model when each
        /// result has arrived. The id is passed in the type of idType.
        /// </summary>
        private static void RoundTrip(string title, WaitHandle done, object idType, Func<Item> content, Func<string> state,
            Action<Item> create, Action<object> read, Action<Item> update, Action list, Action<Item> delete)
        {
            Action<string, Action> step = (name, call) =>
            {
                call();
                // After 30 seconds without a result the step goes on and prints whatever the view
                // model holds; the wait does not throw.
                done.WaitOne(TimeSpan.FromSeconds(30));
                Console.WriteLine("{0} {1}: {2}", title, name, state());
            };
            step("create", () => create(new Item { Name = "first" }));
            // The id comes from the view model's content, which holds the created item once the
            // create result has arrived, so the later steps target the key the server assigned.
            int id = content().Id;
            // idType 0 gives Int32 and "" gives String, so an id of 10 goes out as 10 or as "10".
            step("read", () => read(Convert.ChangeType(id, idType.GetType())));
            step("update", () => update(new Item { Id = id, Name = "renamed" }));
            step("list", list);
            // Delete is given a whole item carrying the id, not just the key.
            step("delete", () => delete(new Item { Id = id, Name = "renamed" }));
        }
    }
}
