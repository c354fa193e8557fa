using System;

namespace PrileTor.ICRUDS.CRUDS
{
    /// <summary>
    /// CRUDS object response
    /// </summary>
    public class CRUDSObjectResponse : CRUDSResponse
    {
        /// <summary>
        /// Object content property
        /// </summary>
        public object content { get; set; }
        /// <summary>
        /// CRUDS object response
        /// </summary>
        public CRUDSObjectResponse() { }
    }
}
