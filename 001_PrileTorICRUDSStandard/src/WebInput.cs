using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrileTor.ICRUDS.Standard
{
    /// <summary>
    /// Special search input for the WebService
    ///     extends to include keywords and checks, and OData filter capabilities.
    /// </summary>
    [DataContract]
    public class WebInput : SearchInput
    {

        /// <summary>
        /// Keys:  Similar to SearchFields, but without the value.
        ///    These keys are ANDed together to form the search WHERE clause
        ///    and values are provided in a comma delimited search field.        
        /// </summary>
        [DataMember]
        public List<SearchField> keys { get; set; }

        /// <summary>
        /// Keywords:  Similar to SearchFields, but without the value.
        ///     These keywords are collected together in groups based
        ///     on the fields and the search is performed using the
        ///     contents of the search field replacing the placeholders
        ///     on the keyword fields.
        ///     No logic about AND or OR is attached, it would be 
        ///     embedded in the keyword itself, or requires direct
        ///     access to the data layer.
        ///     The provider of the service is expected to provide a
        ///     useful set of keywords based on the needs of the 
        ///     application and keep the complexity of the service itself 
        ///     to a minimum.
        /// </summary>
        [DataMember]
        public List<SearchField> keywords { get; set; }

        /// <summary>
        /// Options:  Use option fields, similar to SearchFields to 
        ///     represent arbitrary options to the service.  Check the 
        ///     service provider for the list of options available.
        /// </summary>
        [DataMember]
        public List<SearchField> options { get; set; }

        /// <summary>
        /// Checks:  Use check fields, similar to SearchFields to
        ///     represent check fields (ie attributes that can/should be
        ///     checked or not) to be processed by the service.
        ///     This is similar to the options given, but specifically
        ///     designed to be used on simple checkboxes or switch inputs
        ///     to allow the user to do more complex searching on a results
        ///     set.  Check the service provider for the list of checks available.
        /// </summary>
        [DataMember]
        public List<SearchField> checks { get; set; }

        /// <summary>
        /// Ascends:  List of attribute fields that the user wants to see
        ///     the results sorted by in the order of the list.  If items
        ///     lack an attribute and the item has the correct order value
        ///     then the results are not shown.  For example, if AscOrder==2
        ///     is listed without the AscOrder==1; and a search field asks for 
        ///     ReadDate ordering; then any 2nd ordered fields are not shown
        ///     because they lack a 1st order.
        /// </summary>
        [DataMember]
        public List<string> ascends { get; set; }

        /// <summary>
        /// Looks like ascends, but forced to be a descending ordering of data.
        /// </summary>
        [DataMember]
        public List<string> descends { get; set; }

        /// <summary>
        /// None of the list properties are initialised here, so keys, keywords, options, checks,
        /// ascends and descends stay null until assigned. DataContract deserialization does not run
        /// this constructor either, so members missing from the payload also stay null.
        /// </summary>
        public WebInput() : base()
        {

        }

    }
}
