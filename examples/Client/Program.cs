using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PrileTor.ICRUDS;
using PrileTor.ICRUDS.Controller;
using PrileTor.ICRUDS.Model;
using PrileTor.ICRUDS.Processor;

namespace Client
{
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
        /// Arguments: the address of the WCF back end (examples/Backend, e.g. http://127.0.0.1:8733/items)
        /// and of the MVC back end (examples/Web, e.g. http://127.0.0.1:8780/items).
        /// </summary>
        public static void Main(string[] args)
        {
            var wcf = new Uri(args[0]);
            var web = new Uri(args[1]);
            RoundTrip("WCFServiceController", ControllerType.WCFServiceController,
                new WCFServiceController<Item>(wcf.Scheme, wcf.Host, wcf.Port.ToString(), wcf.AbsolutePath, "Item", false, true), 0);
            RoundTrip("HttpClientController", ControllerType.HttpClientController,
                new HttpClientController<Item>(web.Host, web.Port.ToString(), web.AbsolutePath, serviceTitle: "Item", secured: false), "");
        }

        /// <summary>
        /// Creates, reads, updates, lists and deletes an item; the view model is printed when each
        /// result has arrived. The id is passed in the type the controller takes.
        /// </summary>
        public static void RoundTrip(string title, ControllerType controllerType, CRUDController<Item> controller, object idType)
        {
            var viewModel = new ObserverObject<Item>();
            var processor = new CRUDProcessor<Item>(controller, controllerType, viewModel);
            var done = new AutoResetEvent(false);
            processor.OnViewModel += (model, eventArgs) => done.Set();
            Func<string, Action, Item> step = (name, call) =>
            {
                call();
                done.WaitOne(TimeSpan.FromSeconds(30));
                Item content = viewModel.GetContent();
                Console.WriteLine("{0} {1}: status={2} processing={3} content={4} list={5} errors={6}", title, name, viewModel.GetStatus(), viewModel.GetProcessing(),
                    content == null ? "null" : content.Id + " " + content.Name,
                    viewModel.GetContentsList() == null ? "null" : string.Join(", ", viewModel.GetContentsList().Select(i => i.Id + " " + i.Name)),
                    viewModel.GetErrors() == null ? "none" : string.Join(", ", viewModel.GetErrors().Select(e => e.field + ": " + e.defaultMessage)));
                return content;
            };
            Item created = step("create", () => processor.Create(new Item { Name = "first" }));
            object id = Convert.ChangeType(created.Id, idType.GetType());
            step("read", () => processor.Read(id));
            step("update", () => processor.Update(new Item { Id = created.Id, Name = "renamed" }));
            step("list", () => processor.List(new SearchInput()));
            step("delete", () => processor.Delete(new Item { Id = created.Id, Name = "renamed" }));
        }
    }
}
