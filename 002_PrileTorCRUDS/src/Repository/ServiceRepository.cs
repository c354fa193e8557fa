using System.Data.Entity;

namespace PrileTor.CRUDS.Repository
{
    /// <summary>
    /// Provides the class service object. This object serves as an bridge between backend services based on entity framework objects and a client application
    /// </summary>
    /// <typeparam name="T">Entity Class.</typeparam>
    public class ServiceRepository<T> : EntityRepository<T> where T : class
    {
        /// <summary>
        /// Adds nothing to EntityRepository; it only forwards the context, the related-object list
        /// and the lazy-loading flag.
        /// </summary>
        public ServiceRepository(DbContext context, string relatedObjects = "", bool enableLazyLoading = false) : base(context, relatedObjects, enableLazyLoading) { }

    }
}
