/*
 * Implements a generic Entity Framework repository for one entity type. Create, Update and Delete
 * work through the context's set and save at once, while the list methods build a query, pass it
 * through overridable filter and sort hooks, add eager loads taken from the related-objects string
 * and then materialise it. Subclasses change behaviour by overriding the protected hooks for key
 * generation, key typing, filtering, sorting and post-processing, each of which passes its value
 * through unchanged by default. The Method family looks up a public method of the runtime type by
 * the name in target and invokes it through reflection, so subclasses can expose extra operations
 * reached by a string.
 */
using System;
using System.Collections.Generic;
using PrileTor.ICRUDS.Standard;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Data.Entity;

namespace PrileTor.CRUDS.Repository.Standard
{
	/// <summary>
	/// Repositório Genérico de Dados
	/// </summary>
	public class EntityRepository<T> : ICRUDL<T>, ICRUD<T>, ICRUDM<T> where T : class
	{

		/// <summary>
		/// Delegate para função Create
		/// </summary>
		public delegate T CreateDelegate(T contentObject);

		/// <summary>
		/// Delegate para função Read
		/// </summary>
		public delegate T ReadDelegate(object key);

		/// <summary>
		/// Delegate para função Update
		/// </summary>
		public delegate T UpdateDelegate(T contentObject);

		/// <summary>
		/// Delegate para função Delete
		/// </summary>
		public delegate T DeleteDelegate(T contentObject);

		/// <summary>
		/// Delegate para função List
		/// </summary>
		public delegate List<T> ListDelegate(SearchInput searchInput);

		/// <summary>
		/// Delegate para método de chamada genérico
		/// </summary>
		public delegate object MethodDelegate(string target);

		/// <summary>
		/// Delegate para método de chamada genérico com Object
		/// </summary>
		public delegate object MethodObjectDelegate(object contentObject, string target);

		/// <summary>
		/// Delegate para método de chamada genérico com objeto de intercâmbio
		/// </summary>
		public delegate T MethodContentDelegate(T contentObject, string target);

		/// <summary>
		/// Delegate para método de chamada genérico com objeto de intercâmbio
		/// </summary>
		public delegate List<T> MethodContentListDelegate(List<T> contentObject, string target);

		/// <summary>
		/// Delegate para método de chamada genérico com objeto de intercâmbio
		/// </summary>
		public delegate T MethodSearchDelegate(SearchInput inputObject, string target);

		/// <summary>
		/// Delegate para método de chamada genérico com objeto de intercâmbio
		/// </summary>
		public delegate List<T> MethodSearchListDelegate(SearchInput inputObject, string target);

		/// <summary>
		/// Shared context. Each write method calls SaveChanges on it, so any other pending changes
		/// tracked by the same context are saved in the same call.
		/// </summary>
		protected System.Data.Entity.DbContext context;

		/// <summary>
		/// Set for T taken from the context in the constructor; every query and write in this class
		/// starts from it.
		/// </summary>
		protected DbSet<T> entitySet;

		/// <summary>
		/// Eager-load spec, in one of two forms. A plain comma list of navigation paths applies to
		/// ListRandom, ListAll and List alike. The form "ops:paths" applies the paths only to the
		/// methods named in ops; for example "List:Orders,Items" includes Orders and Items in List
		/// but in neither of the other two.
		/// </summary>
		protected string relatedObjects;

		/// <summary>
		/// Construtor da Classe de Repositório Genérico de Dados
		/// </summary>
		/// <param name="context">Context de banco de Dados</param>
		public EntityRepository(System.Data.Entity.DbContext context, string relatedObjects = "")
		{

			this.context = context;
			this.relatedObjects = relatedObjects;
			// Set<T> is called on the context here, so the context must not be null; the default
			// empty relatedObjects leads to no Include calls.
			this.entitySet = context.Set<T>();
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="contentObject"></param>
		/// <returns></returns>
		protected virtual T GenerateNewKey(T contentObject)
		{
			// Create calls this before Add, so an override can assign the key on the object there;
			// the default leaves the object as given.
			return contentObject;
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual object GetTypedKey(object key)
		{
			// Read passes the raw id through here before Find, so an override can convert it to
			// the CLR type of the entity key.
			return key;
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="query"></param>
		/// <returns>A consulta filtrada da entidade da classe</returns>
		protected virtual IQueryable<T> QueryRecords(IQueryable<T> query, SearchInput queryObject = null)
		{
			// The default applies no filter. Overriding this one method affects ListAll, List,
			// ListRandom and ListTotal together, because the narrower hooks below delegate to it.
			return query;
		}

		/// <summary>
		/// Ordena pela chave da entidade, pois o EF só pagina (Skip) consultas ordenadas
		/// </summary>
		protected virtual IOrderedQueryable<T> SortRecords(IQueryable<T> query, SearchInput queryObject = null)
		{
			return PrileTor.CRUDS.Repository.EntityRepository<T>.SortByKey(context, query);
		}

		/// <summary>
		/// Filter hook for ListAll only. It calls QueryRecords with no search object, so an
		/// override of QueryRecords must accept a null queryObject.
		/// </summary>
		protected virtual IQueryable<T> QueryAllRecords(IQueryable<T> query)
		{
			return QueryRecords(query);
		}

		protected virtual IOrderedQueryable<T> SortAllRecords(IQueryable<T> query)
		{
			return SortRecords(query);
		}

		/// <summary>
		/// Filter hook for List, ListRandom and ListTotal; sharing it keeps the count from
		/// ListTotal consistent with the rows that List pages through.
		/// </summary>
		protected virtual IQueryable<T> QueryListRecords(IQueryable<T> query, SearchInput queryObject)
		{
			return QueryRecords(query, queryObject);
		}

		/// <summary>
		/// Sort hook used only by List; if it returns null, List falls back to the unordered query.
		/// </summary>
		protected virtual IOrderedQueryable<T> SortListRecords(IQueryable<T> query, SearchInput queryObject)
		{
			return SortRecords(query, queryObject);
		}
		/// <summary>
		/// Returns up to total rows in random order, after the list filter and the includes;
		/// queryObject.total must have a value, or Value throws.
		/// </summary>
		public virtual List<T> ListRandom(SearchInput queryObject)
		{
			IQueryable<T> query = entitySet;
			query = QueryListRecords(query, queryObject);
			// A colon after the first character selects the "ops:paths" form; without one, every
			// path applies to this method as well.
			if (relatedObjects.IndexOf(":") > 0)
			{
				var relatedObject = relatedObjects.Split(':');
				var relatedObjectsKeys = relatedObject[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var relatedObjectsValues = relatedObject[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var operation in relatedObjectsKeys)
				{
					// Only an op name equal to this method's name, ignoring case, enables the
					// paths; ListAll and List make the same check with their own names.
					if (operation.Equals("ListRandom", StringComparison.OrdinalIgnoreCase))
					{
						foreach (var relation in relatedObjectsValues)
						{
							query = query.Include(relation);
						}
					}
				}
			}
			else
			{
				foreach (var relation in relatedObjects.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					query = query.Include(relation);
				}
			}
			// Ordering by a new Guid gives each row a fresh random key, so each call can return a
			// different subset. PostList is not applied on this path.
			return query.OrderBy(x => Guid.NewGuid()).Take(queryObject.total.Value).ToList();
		}
		public virtual T Create(T contentObject)
		{
			// Returns null when SaveChanges reports no rows written; otherwise the instance
			// returned by Add goes through PostCreate, which may replace it.
			contentObject = GenerateNewKey(contentObject);
			T returnObject = entitySet.Add(contentObject);
			if(context.SaveChanges() > 0)
			{
				return PostCreate(returnObject);
			}
            else
			    return null;
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="contentObject"></param>
		/// <returns></returns>
		protected virtual T PostCreate(T contentObject)
		{
			return contentObject;
		}

		public virtual T Read(object id)
		{
			// Find checks the entities already tracked before it queries; a key with no match
			// gives null, which PostRead then receives.
			return PostRead(entitySet.Find(GetTypedKey(id)));
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="contentObject"></param>
		/// <returns></returns>
		protected virtual T PostRead(T contentObject)
		{
			return contentObject;
		}

		public virtual T Update(T contentObject)
		{
			// Attaching and then marking the entry Modified makes SaveChanges write every mapped
			// column from this instance, including properties left at their defaults.
			entitySet.Attach(contentObject);
			context.Entry(contentObject).State = System.Data.Entity.EntityState.Modified;
			if (context.SaveChanges() > 0)
			{
				return PostUpdate(contentObject);
			}
			return null;
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="contentObject"></param>
		/// <returns></returns>
		protected virtual T PostUpdate(T contentObject)
		{
			return contentObject;
		}

		public virtual T Delete(T contentObject)
		{
			T returnObject = default(T);
			// Only a detached instance is attached; an instance the context already tracks is
			// removed as it is.
			if (context.Entry(contentObject).State == System.Data.Entity.EntityState.Detached)
			{
				entitySet.Attach(contentObject);
			}
			returnObject = entitySet.Remove(contentObject);
			if (context.SaveChanges() > 0)
			{
				return PostDelete(returnObject);
			}
			else
				return null;
		}

		/// <summary>
		/// Guarda para ser sobreposto
		/// </summary>
		/// <param name="contentObject"></param>
		/// <returns></returns>
		protected virtual T PostDelete(T contentObject)
		{
			return contentObject;
		}

		public virtual List<T> ListAll()
		{
			IQueryable<T> query = entitySet;
			query = QueryAllRecords(query);
			if (relatedObjects.IndexOf(":") > 0)
			{
				var relatedObject = relatedObjects.Split(':');
				var relatedObjectsKeys = relatedObject[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var relatedObjectsValues = relatedObject[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var operation in relatedObjectsKeys)
				{
					if (operation.Equals("ListAll", StringComparison.OrdinalIgnoreCase))
					{
						foreach (var relation in relatedObjectsValues)
						{
							query = query.Include(relation);
						}
					}
				}
			}
			else
			{
				foreach (var relation in relatedObjects.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					query = query.Include(relation);
				}
			}
			// If SortAllRecords returns null, ListAll returns the rows unordered.
			IOrderedQueryable<T> orderedQuery = SortAllRecords(query);
			if (orderedQuery != null)
			{
				return PostList(orderedQuery.ToList());
			}
			return PostList(query.ToList());
		}

		public virtual List<T> List(SearchInput queryObject)
		{
			IQueryable<T> query = entitySet;
			query = QueryListRecords(query, queryObject);
			if (relatedObjects.IndexOf(":") > 0)
			{
				var relatedObject = relatedObjects.Split(':');
				var relatedObjectsKeys = relatedObject[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var relatedObjectsValues = relatedObject[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var operation in relatedObjectsKeys)
				{
					if (operation.Equals("List", StringComparison.OrdinalIgnoreCase))
					{
						foreach (var relation in relatedObjectsValues)
						{
							query = query.Include(relation);
						}
					}
				}
			}
			else
			{
				foreach (var relation in relatedObjects.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					query = query.Include(relation);
				}
			}
			IOrderedQueryable<T> orderedQuery = SortListRecords(query, queryObject);
            // A missing size or page counts as 0, which turns paging off.
            int size = !queryObject.size.HasValue ? 0 : queryObject.size.Value;
            int page = !queryObject.page.HasValue ? 0 : queryObject.page.Value;
			if(orderedQuery != null)
			{
				// Pages are 1-based: size 10 and page 3 skip 20 rows and take rows 21 to 30. A
				// size or page of 0 or less returns every row.
				if (size > 0 && page > 0)
					return PostList(orderedQuery.Skip((size * (page - 1))).Take(size).ToList());
				return PostList(orderedQuery.ToList());
            }
			// Same paging, applied to the unordered query when the sort hook returned null.
			if (size > 0 && page > 0)
				return PostList(query.Skip((size * (page - 1))).Take(size).ToList());
			return PostList(query.ToList());
		}

        public virtual int ListTotal(SearchInput queryObject)
        {
            IQueryable<T> query = entitySet;
            query = QueryListRecords(query, queryObject);
            // Counts the rows after the list filter only, with no includes, sort or paging, so the
            // result is the total across all pages of List.
            return query.Count();
        }

		/// <summary>
		/// Applied to the results of List and ListAll, so an override can post-process each list
		/// they return.
		/// </summary>
		public virtual List<T> PostList(List<T> contentsList)
		{
			return contentsList;
		}

		public object Method(string target)
		{
			// Each Method entry wraps target in a MethodInput and hands it to the matching
			// Reflection helper; this one passes no arguments, so the target method must take
			// none.
			return ReflectionMethod(new MethodInput() { Target = target });
		}

		public object MethodObject(object contentObject, string target)
		{
			return ReflectionMethod(contentObject, new MethodInput() { Target = target });
		}

		public T MethodContent(T contentObject, string target)
		{
			return ReflectionMethodContent(contentObject, new MethodInput() { Target = target });
		}

		public List<T> MethodContentList(List<T> contentObject, string target)
		{
			return ReflectionMethodList(contentObject, new MethodInput() { Target = target });
		}

		public T MethodSearch(SearchInput inputObject, string target)
		{
			return ReflectionMethodSearchContent(inputObject, new MethodInput() { Target = target });
		}

		public List<T> MethodSearchList(SearchInput inputObject, string target)
		{
			return ReflectionMethodSearchList(inputObject, new MethodInput() { Target = target });
		}

		public object MethodSearchObject(SearchInput inputObject, string target)
		{
			// The search input becomes the only argument of the named method, and its result is
			// returned without a cast.
			return ReflectionMethod(inputObject, new MethodInput() { Target = target });
		}

		public object ReflectionMethod(MethodInput methodInput)
		{
			// GetMethod finds a public method of the runtime type by name, so methods added in
			// subclasses are reachable. A name with several public overloads makes it throw
			// AmbiguousMatchException, and a name with no match returns null here.
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			if (info != null)
				return GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, null);
			return null;
		}

		public object ReflectionMethod(object inputObject, MethodInput methodInput)
		{
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			if (info != null)
				return GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { inputObject });
			return null;
		}

		public T ReflectionMethodContent(T contentObject, MethodInput methodInput)
		{
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			// The content object is passed as the only argument, and the result is cast to T,
			// which throws if the named method returns some other type.
			if (info != null)
				return (T)GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { contentObject });
			return null;
		}

		public List<T> ReflectionMethodList(List<T> contentObject, MethodInput methodInput)
		{
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			// The cast to List<T> throws if the named method returns any other type; a null result
			// passes through as null.
			if (info != null)
				return (List<T>)GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { contentObject });
			return null;
		}

		public T ReflectionMethodSearchContent(SearchInput inputObject, MethodInput methodInput)
		{
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			// Same lookup as the other helpers; the search input is the only argument, and the
			// result is cast to T.
			if (info != null)
				return (T)GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { inputObject });
			return null;
		}

		public List<T> ReflectionMethodSearchList(SearchInput inputObject, MethodInput methodInput)
		{
			MethodInfo info = GetType().GetMethod(methodInput.Target);
			if (info != null)
				return (List<T>)GetType().InvokeMember(methodInput.Target, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { inputObject });
			return null;
		}
	}
}
