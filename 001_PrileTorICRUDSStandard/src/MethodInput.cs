/*
 * Serializable input holding only a target string, which the method callbacks echo back.
 */
using System.Runtime.Serialization;

namespace PrileTor.ICRUDS.Standard
{
    [DataContract]
    public class MethodInput
    {
        [DataMember]
        public string Target { get; set; }
    }
}
