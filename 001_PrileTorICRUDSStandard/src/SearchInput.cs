/*
 * Describes a query for List: source, one key and keyword, sort flags, a time window, paging
 * counts and an enabled flag. Every scalar is nullable, so unset criteria stay null. The KnownType
 * attributes let the data contract serializer accept List<SearchField> and List<string> in the
 * Object-typed members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrileTor.ICRUDS.Standard
{
    [DataContract]
    [KnownType(typeof(List<SearchField>))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(WebInput))]
    public class SearchInput
    {
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public string keyword { get; set; }
        [DataMember]
        public bool? ascend { get; set; }
        [DataMember]
        public bool? descend { get; set; }
        [DataMember]
        public DateTime? starttime { get; set; }
        [DataMember]
        public DateTime? endtime { get; set; }
        [DataMember]
        public int? total { get; set; }
        [DataMember]
        public int? size { get; set; }
        [DataMember]
        public int? page { get; set; }
        [DataMember]
        public bool? enabled { get; set; }
        /// <summary>
        /// These members are typed Object but start as empty lists, so readers must cast them:
        /// keys, keywords, options and checks are List&lt;SearchField&gt;, while ascends and
        /// descends are List&lt;string&gt;.
        /// </summary>
        [DataMember]
        public Object keys = new List<SearchField>();
        [DataMember]
        public Object keywords = new List<SearchField>();
        [DataMember]
        public Object options = new List<SearchField>();
        [DataMember]
        public Object checks = new List<SearchField>();
        [DataMember]
        public Object ascends = new List<String>();
        [DataMember]
        public Object descends = new List<String>();
    }
}
