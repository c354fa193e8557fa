using System.Collections.Generic;

namespace PrileTor.ICRUDS {
    /// <summary>
    /// IHttpCRUDL extends IHttpCRUD by adding List method.
    /// </summary>
    public interface IHttpCRUDL : IHttpCRUD {
        /// <summary>
        /// List
        /// </summary>
        /// <param name="queryObject"></param>
        /// <returns></returns>
        string List(string queryObject);
    }
}
