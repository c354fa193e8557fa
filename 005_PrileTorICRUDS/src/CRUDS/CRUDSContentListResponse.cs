using System.Collections.Generic;

namespace PrileTor.ICRUDS.CRUDS
{
    /// <summary>
    /// CRUDS content list response
    /// </summary>
    /// <typeparam name="T">Content List</typeparam>
    public class CRUDSContentListResponse<T> : CRUDSResponse
    {
        /// <summary>
        /// Content contents list property
        /// </summary>
        public List<T> contents { get; set; }
        /// <summary>
        /// Content total property
        /// </summary>
        public long total { get; set; }
        /// <summary>
        /// CRUDS content list response
        /// </summary>
        public CRUDSContentListResponse() { }
    }
}
