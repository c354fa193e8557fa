using System;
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
    [DataContract(Namespace = "http://items.example/")]
    public class Item
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ItemService : ServiceRepository<Item>
    {
        public ItemService() : base(new MemoryDbContext(typeof(Item)))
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
            return items.Select(i => Update(new Item { Id = i.Id, Name = i.Name })).ToList();
        }
    }

    public class BackendServer : Server
    {
        private readonly string bindingType;
        private readonly string port;

        public BackendServer(string bindingType, string port)
        {
            this.bindingType = bindingType;
            this.port = port;
        }

        public override void StartServices()
        {
            StartService("Items", typeof(IWCFService<Item>), typeof(ItemService), new ItemService(), bindingType, "127.0.0.1", port, "items");
        }

        public override void StopServices()
        {
            StopService("Items");
        }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: binding type (default http.basic) and port (default 8733).
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new BackendServer(args.Length > 0 ? args[0] : "http.basic", args.Length > 1 ? args[1] : "8733");
            server.OnMessageReporting += Console.WriteLine;
            server.StartServices();
            Console.ReadLine();
            server.StopServices();
        }
    }
}
