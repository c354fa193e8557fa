using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// ICRUDL contains list method to retrieve list of content objects.
    /// </summary>
    /// <typeparam name="T">Content Object Type</typeparam>
    [System.ServiceModel.ServiceContract]
    public interface ICRUDL<T> : ICRUD<T>
    {
        /// <summary>
        /// List
        /// </summary>
        /// <param name="searchInput"></param>
        /// <returns></returns>
        List<T> List(SearchInput searchInput);
    }
}
