/*
 * Implements the repository contract over an Entity Framework 6 DbContext for one entity type T.
 * Create, Read, Update and Delete each save at once and hand the entity to a Post* hook, or return
 * null when SaveChanges reports no written rows. Listing methods start from the entity's DbSet and
 * pass the query through overridable filter and sort hooks. They add the eager-load paths that
 * relatedObjects configures for that operation, then page, randomize or count. Subclasses change
 * behaviour by overriding the protected hooks, and the base class's reflective Method* calls reach
 * every public listing method here by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using PrileTor.ICRUDS;
using System.Linq;

namespace PrileTor.CRUDS.Repository
{
    /// <summary>
    /// Repositorio base
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EntityRepository<T> : CRUDLMRepository<T>
        where T : class
    {
        /// <summary>
        /// Shared by every call, so each SaveChanges here also commits any other changes pending in
        /// the same context.
        /// </summary>
        protected DbContext context;
        protected DbSet<T> entitySet;
        /// <summary>
        /// Holds comma-separated Include paths. They can be prefixed by comma-separated operation
        /// names and a colon, which limits the paths to those listing methods. It must not be null,
        /// because every listing calls IndexOf on it.
        /// </summary>
        protected string relatedObjects;
        protected bool enableAsNoTracking = false;
        /// <param name="context"></param>
        /// <param name="relatedObjects">Example: List,ListAll:VentasFacturas,VentasFacturasDetalles</param>
        public EntityRepository(DbContext context, string relatedObjects ="", bool enableLazyLoading = false)
        {
            // Writes to the context's own configuration, so this choice also applies to every
            // other user of the same DbContext instance.
            context.Configuration.LazyLoadingEnabled = enableLazyLoading;
            this.context = context;
            this.relatedObjects = relatedObjects;
            this.entitySet = context.Set<T>();
        }
        /// <param name="context"></param>
        /// <param name="relatedObjects">Example: List,ListAll:VentasFacturas,VentasFacturasDetalles</param>
        public EntityRepository(DbContext context, string relatedObjects = "", bool enableLazyLoading = false, bool enableNoEntityTracking = false) : this(context, relatedObjects, enableLazyLoading)
        {
            this.enableAsNoTracking = enableNoEntityTracking;
        }
        /// <summary>
        /// Runs before Add in Create; override it to assign a key the database does not generate.
        /// </summary>
        protected virtual T GenerateNewKey(T contentObject)
        {
            return contentObject;
        }
        /// <summary>
        /// Converts the caller's id to the key type Find expects, for example a string "42" to an
        /// int key.
        /// </summary>
        protected virtual object GetTypedKey(object key)
        {
            return key;
        }
        /// <summary>
        /// Filter hook shared by ListAll, List, ListRandom and ListTotal. ListAll calls it without
        /// a SearchInput, so queryObject is null there. The default leaves the query unfiltered.
        /// </summary>
        protected virtual IQueryable<T> QueryRecords(IQueryable<T> query, SearchInput queryObject = null)
        {
            return query;
        }
        /// <summary>
        /// Orders by the entity's key, since EF6 pages (Skip) only ordered queries; subclasses
        /// override this for another order or return null to list unordered.
        /// </summary>
        protected virtual IOrderedQueryable<T> SortRecords(IQueryable<T> query, SearchInput queryObject = null)
        {
            return SortByKey(context, query);
        }
        /// <summary>
        /// Orders the query by the key members that the context's model gives T.
        /// </summary>
        public static IOrderedQueryable<T> SortByKey(DbContext context, IQueryable<T> query)
        {
            // One lambda parameter is reused for every key, so each selector is r => r.KeyName
            // over the same r.
            ParameterExpression record = Expression.Parameter(typeof(T));
            Expression sorted = query.Expression;
            // Key members come from the context's EDM model in its key order. Each name must match
            // a CLR property of T, or Expression.Property throws.
            foreach (EdmMember key in ((IObjectContextAdapter)context).ObjectContext.CreateObjectSet<T>().EntitySet.ElementType.KeyMembers)
            {
                LambdaExpression keyValue = Expression.Lambda(Expression.Property(record, key.Name), record);
                // The first key starts an OrderBy because sorted still equals the original
                // expression; later keys chain ThenBy. For a composite key (A, B) the result is
                // query.OrderBy(r => r.A).ThenBy(r => r.B).
                sorted = Expression.Call(typeof(Queryable), sorted == query.Expression ? "OrderBy" : "ThenBy", new[] { typeof(T), keyValue.ReturnType }, sorted, Expression.Quote(keyValue));
            }
            // Only builds the query; nothing reaches the database until the caller enumerates it.
            return (IOrderedQueryable<T>)query.Provider.CreateQuery<T>(sorted);
        }
        /// <summary>
        /// ListAll's own filter and sort hooks default to the general ones. Overriding QueryRecords
        /// or SortRecords therefore changes ListAll too, unless these are overridden as well.
        /// QueryListRecords and SortListRecords do the same for List.
        /// </summary>
        protected virtual IQueryable<T> QueryAllRecords(IQueryable<T> query)
        {
            return QueryRecords(query);
        }
        protected virtual IOrderedQueryable<T> SortAllRecords(IQueryable<T> query)
        {
            return SortRecords(query);
        }
        protected virtual IQueryable<T> QueryListRecords(IQueryable<T> query, SearchInput queryObject)
        {
            return QueryRecords(query, queryObject);
        }
        protected virtual IOrderedQueryable<T> SortListRecords(IQueryable<T> query, SearchInput queryObject)
        {
            return SortRecords(query, queryObject);
        }

        public virtual List<T> ListRandom(SearchInput queryObject)
        {
            // Starting from the DbSet lets every filter, Include and ordering below compose into a
            // single database query.
            IQueryable<T> _query = this.entitySet;
            _query = this.QueryListRecords(_query, queryObject);

            // A colon after at least one character selects the scoped form. For
            // "List,ListAll:VentasFacturas,VentasFacturasDetalles" this method includes nothing,
            // since "ListRandom" is not among the names. A string that starts with a colon falls
            // to the unscoped branch.
            if (this.relatedObjects.IndexOf(":") > 0)
            {
                // Only the first two colon-separated parts are read; anything after a second colon
                // is ignored.
                String[] _relatedObjects = this.relatedObjects.Split(':');
                String[] _IncludeFor = _relatedObjects[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"LIST"
                String[] _ListRelatedObjects = _relatedObjects[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (string item in _IncludeFor)
                {
                    if (item.Equals("ListRandom", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (String relObj in _ListRelatedObjects)
                        {
                            _query = _query.Include(relObj);
                        }
                    }

                }
            }
            else
            {
                // In the unscoped form every path applies to every listing; an empty string adds
                // no Include.
                String[] _ListRelatedObjects = this.relatedObjects.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (String relObj in _ListRelatedObjects)
                {
                    _query = _query.Include(relObj);
                }
            }

            if (this.enableAsNoTracking)
            {
                // Each row is ordered by a fresh Guid, so Take returns total rows picked at random
                // from the filtered set. queryObject must be non-null with total set, or .Value
                // throws.
                return _query.OrderBy(l => Guid.NewGuid()).Take(queryObject.total.Value).AsNoTracking().ToList();
            }
            else
            {
                return _query.OrderBy(l => Guid.NewGuid()).Take(queryObject.total.Value).ToList();
            }

        }

        public override T Create(T contentObject)
        {
            // The key hook runs before Add, so the key is in place when the context starts
            // tracking the entity.
            contentObject = GenerateNewKey(contentObject);
            T res = this.entitySet.Add(contentObject);
            // Exceptions from SaveChanges propagate unchanged; only a zero row count turns into
            // null.
            if (this.context.SaveChanges() > 0)
            {
                return PostCreate(res);
            }
            return null;
        }

        protected virtual T PostCreate(T contentObject)
        {
            return contentObject;
        }

        public override T Read(Object id)
        {
            // Find checks entities the context already tracks before querying. A missing key gives
            // null, which is still passed to PostRead, so overrides must accept null.
            return PostRead(this.entitySet.Find(this.GetTypedKey(id)));
        }

        protected virtual T PostRead(T contentObject)
        {
            return contentObject;
        }

        public override T Update(T contentObject)
        {
            // Attach followed by Modified marks every property as changed, so the update writes
            // all columns from contentObject, including ones the caller left at defaults. Attach
            // throws InvalidOperationException if another instance with the same key is already
            // tracked.
            this.entitySet.Attach(contentObject);
            context.Entry(contentObject).State = EntityState.Modified;
            if (this.context.SaveChanges() > 0)
            {
                return PostUpdate(contentObject);
            }
            return null;
        }

        protected virtual T PostUpdate(T contentObject)
        {
            return contentObject;
        }

        public override T Delete(T contentObject)
        {
            T res = null;
            // EF6 Remove throws for a detached entity, so a detached one is attached first; an
            // entity the context already tracks is removed as is.
            if (context.Entry(contentObject).State == EntityState.Detached)
            {
                this.entitySet.Attach(contentObject);
            }

            res = this.entitySet.Remove(contentObject);
            if (this.context.SaveChanges() > 0)
            {
                return PostDelete(res);
            }
            return null;
        }

        protected virtual T PostDelete(T contentObject)
        {
            return contentObject;
        }

        public virtual List<T> ListAll()
        {
            IQueryable<T> _query = this.entitySet;
            _query = this.QueryAllRecords(_query);
            if (this.relatedObjects.IndexOf(":") > 0)
            {
                String[] _relatedObjects = this.relatedObjects.Split(':');
                String[] _IncludeFor = _relatedObjects[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"LIST"
                String[] _ListRelatedObjects = _relatedObjects[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (string item in _IncludeFor)
                {
                    // Includes apply here only when the scoped form names "ListAll".
                    if (item.Equals("ListAll", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (String relObj in _ListRelatedObjects)
                        {
                            _query = _query.Include(relObj);
                        }
                    }

                }
            }
            else
            {
                String[] _ListRelatedObjects = this.relatedObjects.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (String relObj in _ListRelatedObjects)
                {
                    _query = _query.Include(relObj);
                }
            }

            IOrderedQueryable<T> _orQuery = this.SortAllRecords(_query);
            // When SortAllRecords returns null, rows come back in whatever order the database
            // returns them.
            if (_orQuery != null)
            {
                if (this.enableAsNoTracking)
                {
                    // With AsNoTracking the returned entities are not tracked, so later changes to
                    // them are not saved unless passed back through Update.
                    return this.PostList(_orQuery.AsNoTracking().ToList());
                }
                else
                {
                    return this.PostList(_orQuery.ToList());
                }
            }
            else {
                if (this.enableAsNoTracking)
                {
                    return this.PostList(_query.AsNoTracking().ToList());
                }
                else
                {
                    return this.PostList(_query.ToList());
                }
            }
        }

        public override List<T> List(SearchInput queryObject)
        {
            IQueryable<T> _query = this.entitySet;
            // queryObject must be non-null here, since size and page are read from it below.
            _query = this.QueryListRecords(_query, queryObject);
            if (this.relatedObjects.IndexOf(":") > 0)
            {
                String[] _relatedObjects = this.relatedObjects.Split(':');
                String[] _IncludeFor = _relatedObjects[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"LIST"
                String[] _ListRelatedObjects = _relatedObjects[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (string item in _IncludeFor)
                {
                    if (item.Equals("List", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (String relObj in _ListRelatedObjects)
                        {
                            _query = _query.Include(relObj);
                        }
                    }

                }
            }
            else
            {
                String[] _ListRelatedObjects = this.relatedObjects.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//"RelatedObjects"
                foreach (String relObj in _ListRelatedObjects)
                {
                    _query = _query.Include(relObj);
                }
            }

            IOrderedQueryable<T> _orQuery = this.SortListRecords(_query, queryObject);
                // A missing size or page counts as 0, which turns paging off.
                int size =  queryObject.size == null ? 0 : queryObject.size.Value;
                int pagina = queryObject.page == null ? 0 : queryObject.page.Value;

                if (_orQuery != null)
                {
                    // Pages start at 1: size 20 and page 3 skip 40 rows and take 20, returning
                    // rows 41 to 60 of the sorted query. A size or page of 0 or less returns every
                    // filtered row.
                    if (size > 0 && pagina > 0)
                    {
                        if (this.enableAsNoTracking)
                        {
                            return this.PostList(_orQuery.Skip(size * (pagina - 1)).Take(size).AsNoTracking().ToList());
                        }
                        else
                        {
                            return this.PostList(_orQuery.Skip(size * (pagina - 1)).Take(size).ToList());
                        }
                    }
                    else
                    {
                        if (this.enableAsNoTracking)
                        {
                            return this.PostList(_orQuery.AsNoTracking().ToList());
                        }
                        else
                        {
                            return this.PostList(_orQuery.ToList());
                        }
                    }
                }
                else
                {
                    if (size > 0 && pagina > 0)
                    {
                        if (this.enableAsNoTracking)
                        {
                            return this.PostList(_query.Skip(size * (pagina - 1)).Take(size).AsNoTracking().ToList());
                        }
                        else
                        {
                            return this.PostList(_query.Skip(size * (pagina - 1)).Take(size).ToList());
                        }
                    }
                    else
                    {
                        if (this.enableAsNoTracking)
                        {
                            return this.PostList(_query.AsNoTracking().ToList());
                        }
                        else
                        {
                            return this.PostList(_query.ToList());
                        }
                    }
                }
        }

        public virtual int ListTotal(SearchInput queryObject)
        {
            IQueryable<T> _query = this.entitySet;
            _query = this.QueryListRecords(_query, queryObject);
               // Counts with the same filter as List but without includes, ordering or paging. For
               // a given SearchInput it therefore gives the total across all pages.
               return _query.Count();
        }

        /// <summary>
        /// Final hook for every ListAll and List result; it receives the already materialized list.
        /// </summary>
        protected virtual List<T> PostList(List<T> contentsList)
        {
            return contentsList;
        }
        /// <summary>
        /// Forwards unchanged to the base dispatch. That dispatch resolves target against the
        /// runtime type, so ListAll, ListRandom and ListTotal declared here can be called by name.
        /// </summary>
        public override object Method(string target)
        {
            return base.Method(target);
        }
        public override object MethodObject(object contentObject, string target)
        {
            return base.MethodObject(contentObject, target);
        }

        public override T MethodContent(T contentObject, string target)
        {
            return base.MethodContent(contentObject, target);
        }

        public override List<T> MethodContentList(List<T> contentObject, string target)
        {
            return base.MethodContentList(contentObject, target);
        }

        public override T MethodSearch(SearchInput inputObject, string target)
        {
                return base.MethodSearch(inputObject, target);
        }
        public override List<T> MethodSearchList(SearchInput inputObject, string target)
        {
            return base.MethodSearchList(inputObject, target);
        }

        public override object MethodSearchObject(SearchInput inputObject, string target)
        {
            return base.MethodSearchObject(inputObject, target);
        }
    }
}
