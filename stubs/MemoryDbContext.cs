// Stand-in for the database and its Entity Framework 6 provider: no EF6 provider for a database
// that runs on these machines is served, so this DbContext never opens its connection. Its sets
// keep the rows in memory, and SaveChanges applies the entries of EF's state manager to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace MemoryDatabase
{
    public class MemoryDbContext : DbContext
    {
        private static readonly Dictionary<string, DbCompiledModel> models = new Dictionary<string, DbCompiledModel>();
        private readonly IDictionary<Type, IList> rows;
        private readonly Dictionary<Type, object> sets = new Dictionary<Type, object>();

        static MemoryDbContext()
        {
            Database.SetInitializer<MemoryDbContext>(null);
        }

        public MemoryDbContext(params Type[] entityTypes) : this(new Dictionary<Type, IList>(), entityTypes)
        {
        }

        /// <param name="rows">The tables: contexts given the same dictionary share their rows.</param>
        public MemoryDbContext(IDictionary<Type, IList> rows, params Type[] entityTypes)
            : base(new SqlConnection(), Model(entityTypes), true)
        {
            this.rows = rows;
        }

        private static DbCompiledModel Model(Type[] entityTypes)
        {
            string name = string.Join(";", entityTypes.Select(t => t.AssemblyQualifiedName));
            lock (models)
            {
                if (!models.ContainsKey(name))
                {
                    var builder = new DbModelBuilder();
                    foreach (Type type in entityTypes)
                        builder.RegisterEntityType(type);
                    models[name] = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();
                }
                return models[name];
            }
        }

        private ObjectContext ObjectContext
        {
            get { return ((IObjectContextAdapter)this).ObjectContext; }
        }

        internal IList Rows(Type type)
        {
            lock (rows)
            {
                if (!rows.ContainsKey(type))
                    rows[type] = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                return rows[type];
            }
        }

        private System.Data.Entity.Core.Metadata.Edm.EntityType Metadata(Type type)
        {
            return ObjectContext.MetadataWorkspace.GetItems<System.Data.Entity.Core.Metadata.Edm.EntityType>(System.Data.Entity.Core.Metadata.Edm.DataSpace.CSpace)
                .Single(e => e.Name == type.Name);
        }

        internal PropertyInfo[] KeyProperties(Type type)
        {
            return Metadata(type).KeyMembers.Select(m => type.GetProperty(m.Name)).ToArray();
        }

        internal object FindRow(Type type, object[] keyValues)
        {
            PropertyInfo[] keys = KeyProperties(type);
            for (int i = 0; i < keys.Length; i++)
            {
                if (keyValues.Length != keys.Length || (keyValues[i] != null && keyValues[i].GetType() != keys[i].PropertyType))
                    throw new ArgumentException(string.Format("The key values do not match the key of {0}.", type.Name));
            }
            lock (rows)
                return Rows(type).Cast<object>().FirstOrDefault(row => keys.Select(k => k.GetValue(row)).SequenceEqual(keyValues));
        }

        public override DbSet<TEntity> Set<TEntity>()
        {
            if (!sets.ContainsKey(typeof(TEntity)))
                sets[typeof(TEntity)] = new MemoryDbSet<TEntity>(this, base.Set<TEntity>(), (List<TEntity>)Rows(typeof(TEntity)));
            return (DbSet<TEntity>)sets[typeof(TEntity)];
        }

        /// <summary>
        /// Stores the Added, Modified and Deleted entries, detaches them keeping their related objects and returns their count.
        /// An int key of 0 gets the highest stored key plus one, as an identity column would.
        /// </summary>
        public override int SaveChanges()
        {
            ChangeTracker.DetectChanges();
            var entries = ObjectContext.ObjectStateManager
                .GetObjectStateEntries(EntityState.Added | EntityState.Modified | EntityState.Deleted)
                .Where(e => !e.IsRelationship).ToList();
            lock (rows)
            {
                foreach (ObjectStateEntry entry in entries)
                {
                    Type type = ObjectContext.GetObjectType(entry.Entity.GetType());
                    PropertyInfo[] keys = KeyProperties(type);
                    IList table = Rows(type);
                    if (entry.State == EntityState.Added && keys.Length == 1 && keys[0].PropertyType == typeof(int) && (int)keys[0].GetValue(entry.Entity) == 0)
                        keys[0].SetValue(entry.Entity, table.Cast<object>().Select(r => (int)keys[0].GetValue(r)).DefaultIfEmpty(0).Max() + 1);
                    object stored = FindRow(type, keys.Select(k => k.GetValue(entry.Entity)).ToArray());
                    if (entry.State == EntityState.Added)
                    {
                        if (stored != null)
                            throw new DbUpdateException(string.Format("A row of {0} with the same key is already stored.", type.Name));
                        table.Add(entry.Entity);
                        continue;
                    }
                    if (stored == null)
                        throw new DbUpdateConcurrencyException(string.Format("No row of {0} has the key of the entity to store.", type.Name));
                    // Unlike EF, which writes only the changed columns to the row, this stub
                    // replaces the stored object with the modified entity itself.
                    if (entry.State == EntityState.Modified)
                        table[table.IndexOf(stored)] = entry.Entity;
                    else
                        table.Remove(stored);
                }
            }
            // Unlike DbContext, which leaves saved entities attached as Unchanged, this stub
            // detaches every saved entity, so the context tracks none of them afterwards.
            var related = entries.Select(e => KeepRelated(e.Entity)).ToList();
            foreach (ObjectStateEntry entry in entries)
                ObjectContext.Detach(entry.Entity);
            related.ForEach(restore => restore());
            return entries.Count;
        }

        /// <summary>
        /// Detach clears the navigation properties; the action returned puts the entity's related objects back.
        /// </summary>
        private Action KeepRelated(object entity)
        {
            Type type = ObjectContext.GetObjectType(entity.GetType());
            var values = Metadata(type).NavigationProperties.Select(n => type.GetProperty(n.Name))
                .Select(p => new { p, value = p.GetValue(entity), items = (p.GetValue(entity) as IList)?.Cast<object>().ToList() }).ToList();
            return () => values.ForEach(v =>
            {
                v.p.SetValue(entity, v.value);
                v.items?.ForEach(item => { if (!((IList)v.value).Contains(item)) ((IList)v.value).Add(item); });
            });
        }
    }
}
