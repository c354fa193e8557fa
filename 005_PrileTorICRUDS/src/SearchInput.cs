/*
 * Query and paging criteria for the service's List operation, serialized with
 * DataContractSerializer. Several members are typed object and start as empty lists, so the
 * serializer needs the known types declared on the class. SearchField and MethodInput are the
 * small contracts used inside those lists and by ServiceClient's method calls.
 */
using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS
{
    /// <summary>
    /// Because keys, keywords, options, checks, ascends and descends are declared as object, the
    /// serializer accepts only runtime types listed here; storing another type in them would need
    /// its own KnownType entry.
    /// </summary>
    [System.Runtime.Serialization.KnownType(typeof(List<SearchField>))]
    [System.Runtime.Serialization.KnownType(typeof(List<string>))]
    [System.Runtime.Serialization.DataContract]
    public class SearchInput
    {
        /// <summary>
        /// The lowercase names become the member names in the serialized form, since DataMember
        /// sets no Name.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string source { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string key { get; set; }
        [System.Runtime.Serialization.DataMember]
        public object keys = new List<SearchField>();
        [System.Runtime.Serialization.DataMember]
        public string keyword { get; set; }
        [System.Runtime.Serialization.DataMember]
        public object keywords = new List<SearchField>();
        [System.Runtime.Serialization.DataMember]
        public object options = new List<SearchField>();
        [System.Runtime.Serialization.DataMember]
        public object checks = new List<SearchField>();
        /// <summary>
        /// Nullable flags, dates and numbers, so each can stay unset instead of defaulting to
        /// false, zero or a minimum date.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool? ascend { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? descend { get; set; }
        [System.Runtime.Serialization.DataMember]
        public object ascends = new List<string>();
        [System.Runtime.Serialization.DataMember]
        public object descends = new List<string>();
        [System.Runtime.Serialization.DataMember]
        public DateTime? starttime { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? endtime { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? total { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? size { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? page { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? enabled { get; set; }

        public SearchInput() { }
        /// <summary>
        /// Copies every member from webInput, which must not be null; whatever webInput holds, null
        /// included, replaces the default empty lists.
        /// </summary>
        public SearchInput(WebInput webInput)
        {
            source = webInput.source;

            key = webInput.key;
            keys = webInput.keys;
            keyword = webInput.keyword;
            keywords = webInput.keywords;
            options = webInput.options;
            checks = webInput.checks;
            ascend = webInput.ascend;
            descend = webInput.descend;
            ascends = webInput.ascends;
            descends = webInput.descends;
            starttime = webInput.starttime;
            endtime = webInput.endtime;

            total = webInput.total;
            size = webInput.size;
            page = webInput.page;
            enabled = webInput.enabled;
        }
    }

    /// <summary>
    /// A field name paired with a string value, the element type of the list members above.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SearchField
    {
        [System.Runtime.Serialization.DataMember]
        public string field { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string value { get; set; }
    }

    /// <summary>
    /// Holds the target of a Method or MethodObject call; ServiceClient&lt;T&gt; echoes it in
    /// MethodEventArgs after a successful call.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class MethodInput
    {
        [System.Runtime.Serialization.DataMember]
        public string Target { get; set; }
    }
}
