/*
 * Hosts the same in-memory items through two WCF services, one on the CRUDS contracts and one on
 * the Standard contracts. Both service classes are created per call. Each instance builds a fresh
 * MemoryDbContext over the one static Rows dictionary, so rows persist between calls and the two
 * services share them. BackendServer starts both under fixed names, which StopServices then uses
 * to stop them. Main takes the binding and ports from its arguments and keeps the services up
 * until a line is read from the console.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using MemoryDatabase;
using PrileTor.CRUDS;
using PrileTor.CRUDS.Indigo;
using PrileTor.ICRUDS;

namespace Backend
{
    /// <summary>
    /// The contract namespace matches the client's Item, and so does the class name Item, which
    /// DataContract uses as the contract name by default, so both sides serialize the same
    /// contract.
    /// </summary>
    [DataContract(Namespace = "http://items.example/")]
    public class Item
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    /// PerCall gives every request a new instance, so nothing on the instance outlives a call; the
    /// static Rows is what keeps the items.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ItemService : ServiceRepository<Item>
    {
        /// <summary>
        /// The items of both services.
        /// </summary>
        public static readonly IDictionary<Type, IList> Rows = new Dictionary<Type, IList>();

        public ItemService() : base(new MemoryDbContext(Rows, typeof(Item)))
        {
        }

        protected override object GetTypedKey(object key)
        {
            // Item.Id is an int, so keys leave here as ints whatever type they arrive in: for
            // example, the string "10" gives 10, and a string that is not a number makes Convert
            // throw a FormatException.
            return Convert.ToInt32(key);
        }

        public int Count()
        {
            return entitySet.Count();
        }

        public int CountNamed(string name)
        {
            return entitySet.Count(i => i.Name == name);
        }

        public Item Named(SearchInput input)
        {
            return entitySet.FirstOrDefault(i => i.Name == input.keyword);
        }

        public List<Item> Renamed(List<Item> items)
        {
            // Each incoming item is copied into a new Item before Update, and the results come
            // back in the order of the input list.
            return items.Select(i => Update(new Item { Id = i.Id, Name = i.Name })).ToList();
        }
    }

    /// <summary>
    /// The same items served through part 001's contracts (002 Repository/Standard).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class StandardItemService : PrileTor.CRUDS.Repository.Standard.ServiceRepository<Item>
    {
        /// <summary>
        /// Shares ItemService.Rows, so items created through either service are seen by the other.
        /// </summary>
        public StandardItemService() : base(new MemoryDbContext(ItemService.Rows, typeof(Item)))
        {
        }

        protected override object GetTypedKey(object key)
        {
            return Convert.ToInt32(key);
        }

        public int Count()
        {
            return entitySet.Count();
        }
    }

    public class BackendServer : Server
    {
        private readonly string bindingType;
        private readonly string port;
        private readonly string standardPort;

        /// <param name="standardPort">Port of the Standard service; by default the same port (net.tcp under Mono needs its own).</param>
        public BackendServer(string bindingType, string port, string standardPort = null)
        {
            this.bindingType = bindingType;
            this.port = port;
            // A null here, as when Main gets no third argument, puts both services on the same
            // port.
            this.standardPort = standardPort ?? port;
        }

        public override void StartServices()
        {
            // The first argument names the service for StopService, and the last is its address
            // path, so with the defaults the services sit at items and standard/items on
            // 127.0.0.1.
            StartService("Items", typeof(IWCFService<Item>), typeof(ItemService), null, bindingType, "127.0.0.1", port, "items");
            StartService("StandardItems", typeof(PrileTor.ICRUDS.Standard.IWCFService<Item>), typeof(StandardItemService), null, bindingType, "127.0.0.1", standardPort, "standard/items");
        }

        public override void StopServices()
        {
            StopService("Items");
            StopService("StandardItems");
        }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: binding type (default http.basic), port (default 8733) and the Standard service's port (default the same).
        /// </summary>
        public static void Main(string[] args)
        {
            // With no arguments this is BackendServer("http.basic", "8733", null), so both
            // services share port 8733.
            var server = new BackendServer(args.Length > 0 ? args[0] : "http.basic", args.Length > 1 ? args[1] : "8733", args.Length > 2 ? args[2] : null);
            server.OnMessageReporting += Console.WriteLine;
            server.StartServices();
            // Blocks until Enter is pressed; StopServices then closes both services by name.
            Console.ReadLine();
            server.StopServices();
        }
    }
}
