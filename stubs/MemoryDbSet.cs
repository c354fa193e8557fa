// Part of the database stand-in (see MemoryDbContext.cs): a set whose queries run over the rows
// kept in memory, while Add, Attach and Remove go to EF's own set so its state manager tracks them.
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;

namespace MemoryDatabase
{
    public class MemoryDbSet<T> : DbSet<T>, IQueryable, IEnumerable<T> where T : class
    {
        private readonly MemoryDbContext context;
        private readonly DbSet<T> tracked;
        private readonly IQueryable<T> rows;

        internal MemoryDbSet(MemoryDbContext context, DbSet<T> tracked, List<T> rows)
        {
            this.context = context;
            this.tracked = tracked;
            this.rows = rows.AsQueryable();
        }

        public override T Add(T entity)
        {
            return tracked.Add(entity);
        }

        public override T Attach(T entity)
        {
            return tracked.Attach(entity);
        }

        public override T Remove(T entity)
        {
            return tracked.Remove(entity);
        }

        public override T Find(params object[] keyValues)
        {
            return (T)context.FindRow(typeof(T), keyValues);
        }

        /// <summary>
        /// The rows keep their related objects as stored; a path that names no property fails as
        /// EF fails on it.
        /// </summary>
        public override DbQuery<T> Include(string path)
        {
            System.Type type = typeof(T);
            foreach (string name in path.Split('.'))
            {
                var property = type.GetProperty(name);
                if (property == null)
                    throw new System.InvalidOperationException(string.Format("A specified Include path is not valid. The EntityType '{0}' does not declare a navigation property with the name '{1}'.", type.Name, name));
                type = property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
            }
            return this;
        }

        public override DbQuery<T> AsNoTracking()
        {
            return this;
        }

        System.Type IQueryable.ElementType
        {
            get { return typeof(T); }
        }

        Expression IQueryable.Expression
        {
            get { return rows.Expression; }
        }

        IQueryProvider IQueryable.Provider
        {
            get { return rows.Provider; }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return rows.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return rows.ToList().GetEnumerator();
        }
    }
}
