/*
 * Data contract pair of a field name and a value, held in SearchInput's lists.
 */
using System.Runtime.Serialization;

namespace PrileTor.ICRUDS.Standard
{
    [DataContract]
    public class SearchField
    {
        [DataMember]
        public string field { get; set; }
        [DataMember]
        public string value { get; set; }
    }
}
