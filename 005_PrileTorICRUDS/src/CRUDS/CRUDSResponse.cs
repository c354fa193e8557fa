using System.Runtime.Serialization;
using PrileTor.ICRUDS.CRUDS;

namespace PrileTor.ICRUDS.CRUDS
{
    /// <summary>
    /// Error object
    /// </summary>
    public class ErrorObject
    {
        /// <summary>
        /// Field property
        /// </summary>
        public string field { get; set; }
        /// <summary>
        /// Default message property
        /// </summary>
        public string defaultMessage { get; set; }
    }
    /// <summary>
    /// CRUDS response
    /// </summary>
    public class CRUDSResponse
    {
        /// <summary>
        /// Messages
        /// </summary>
        public ErrorObject[] errors { get; set; }
    }
}
