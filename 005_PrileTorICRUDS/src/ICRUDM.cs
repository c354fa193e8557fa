using System;

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// ICRUDM contains methods to invoke target methods.
    /// </summary>
    /// <typeparam name="T">Content Object Type</typeparam>
    [System.ServiceModel.ServiceContract]
    public interface ICRUDM<T> where T : class
    {
        /// <summary>
        /// Method
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        object Method(string target);
        /// <summary>
        /// Method Object
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        object MethodObject(object contentObject, string target);
    }
}
