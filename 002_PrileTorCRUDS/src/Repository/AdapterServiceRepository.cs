using System.Collections.Generic;
using System.Data.Entity;
using PrileTor.ICRUDS;

namespace PrileTor.CRUDS.Repository
{
    /// <summary>
    /// Provides the class service object. This object serves as an bridge between backendservice based on entity framework objects and the client application using the contract objects.
    /// </summary>
    /// <typeparam name="T">Contract inheriting ICRUDLM</typeparam>
    /// <typeparam name="U">EF entities</typeparam>
    public abstract class AdapterServiceRepository<T, U> : IService<T> where T : class where U : class
    {
        #region Repository

        /// <summary>
        /// Provides the Entity Repository object used by the Adapter Service object.
        /// </summary>
        /// <returns>EntityRepository object that uses EF objects of U type.</returns>
        protected virtual EntityRepository<U> GetRepository()
        {
            // Returns null unless overridden, so every CRUD and method call below throws a
            // NullReferenceException until a subclass supplies a repository.
            return null;
        }
        #endregion
        #region Mapping

        /// <summary>
        /// Gets the EF object that represents the content object.
        /// </summary>
        /// <remarks>
        /// Override GetEFEntity to define any additional logic involved with the conversion.
        /// </remarks>
        /// <param name="contentObject">Content object of T type.</param>
        /// <returns>EF object of U type.</returns>
        protected virtual U GetEFEntity(T contentObject)
        {
            // Returns null for reference types unless overridden, so the repository receives null
            // in Create, Update, Delete and MethodContent.
            return default(U);
        }
        /// <summary>
        /// Gets the contract object that represents the EF object.
        /// </summary>
        /// <remarks>
        /// Override GetAdapterEntity to define any additional logic involved with the conversion.
        /// </remarks>
        /// <param name="contentObject">EF object of U type.</param>
        /// <returns>Content object of T type.</returns>
        protected virtual T GetAdapterEntity(U contentObject)
        {
            // Returns null for reference types unless overridden, so every single-object call
            // below hands null back to the client.
            return default(T);
        }

        /// <summary>
        /// Gets the EF list with its corrresponding list of contract objects.
        /// </summary>
        /// <remarks>
        /// Override GetEFList to define any additional logic involved with the conversion.
        /// </remarks>
        /// <param name="list">Contract list of T type.</param>
        /// <returns>EF list of U type.</returns>
        protected virtual List<U> GetEFList(List<T> list)
        {
            // Returns null unless overridden, so MethodContentList passes null to the repository.
            return null;
        }

        /// <summary>
        /// Sets a contract list base of the EF list.
        /// </summary>
        /// <remarks>
        /// Override GetAdapterList to define any additional logic involved with the conversion.
        /// </remarks>
        /// <param name="list">EF list of U type.</param>
        /// <returns>Contract list of T type.</returns>
        protected virtual List<T> GetAdapterList(List<U> list)
        {
            // Returns null unless overridden, so List and the list methods return null even when
            // the repository found rows.
            return null;
        }
        #endregion

        #region ICRUDL Implementation
        public virtual T Create(T contentObject)
        {
            // The contract is converted to an entity, stored, and the stored entity is converted
            // back, so values set by the store reach the caller.
            return GetAdapterEntity(GetRepository().Create(GetEFEntity(contentObject)));
        }

        public virtual T Read(object id)
        {
            // The id goes to the repository unchanged; its type must match what the repository
            // expects for the key.
            return GetAdapterEntity(GetRepository().Read(id));
        }

        public virtual T Update(T contentObject)
        {
            return GetAdapterEntity(GetRepository().Update(GetEFEntity(contentObject)));
        }

        public virtual T Delete(T contentObject)
        {
            return GetAdapterEntity(GetRepository().Delete(GetEFEntity(contentObject)));
        }

        public virtual List<T> List(SearchInput searchInput)
        {
            // The search input goes to the repository as given; only the result list is converted.
            return GetAdapterList(GetRepository().List(searchInput));
        }
        #endregion

        #region ICRUDM

        public virtual object Method(string target)
        {
            // Untyped results are passed through without any conversion.
            return GetRepository().Method(target);
        }

        public virtual object MethodObject(object contentObject, string target)
        {
            return GetRepository().MethodObject(contentObject, target);
        }

        public virtual T MethodContent(T contentObject, string target)
        {
            return GetAdapterEntity(GetRepository().MethodContent(GetEFEntity(contentObject), target));
        }

        public virtual List<T> MethodContentList(List<T> contentObjects, string target)
        {
            // Both directions of list conversion run here, so GetEFList and GetAdapterList must
            // both be overridden.
            return GetAdapterList(GetRepository().MethodContentList(GetEFList(contentObjects), target));
        }

        public virtual T MethodSearch(SearchInput inputObject, string target)
        {
            // The search runs on entities and only the single result is converted to a contract.
            return GetAdapterEntity(GetRepository().MethodSearch(inputObject, target));
        }
        public virtual List<T> MethodSearchList(SearchInput inputObject, string target)
        {
            return GetAdapterList(GetRepository().MethodSearchList(inputObject, target));
        }

        public virtual object MethodSearchObject(SearchInput inputObject, string target)
        {
            // Untyped results are passed through without any conversion.
            return GetRepository().MethodSearchObject(inputObject, target);
        }
        #endregion

    }
}
