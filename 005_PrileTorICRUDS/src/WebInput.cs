/*
 * Extends SearchInput with six serializable SearchField lists: keys, keywords, options, checks,
 * ascends and descends. DataContract and DataMember mark the class and each list for WCF
 * serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrileTor.ICRUDS
{
    [DataContract]
    public class WebInput : SearchInput
    {
        #region Various options List<SearchFields>
        [DataMember]
        public List<SearchField> keys { get; set; }
        [DataMember]
        public List<SearchField> keywords { get; set; }
        [DataMember]
        public List<SearchField> options { get; set; }
        [DataMember]
        public List<SearchField> checks { get; set; }
        [DataMember]
        public List<SearchField> ascends { get; set; }
        [DataMember]
        public List<SearchField> descends { get; set; }
        #endregion
    }
}
