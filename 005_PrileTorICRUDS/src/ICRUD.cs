using System;

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// ICRUD contains Create, Read, Update, and Delete methods.
    /// </summary>
    /// <typeparam name="T">Content Object Type</typeparam>
    [System.ServiceModel.ServiceContract]
    public interface ICRUD<T>
    {
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        T Create(T contentObject);
        /// <summary>
        /// Read
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        T Read(object id);
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        T Update(T contentObject);
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        T Delete(T contentObject);
    }
}
