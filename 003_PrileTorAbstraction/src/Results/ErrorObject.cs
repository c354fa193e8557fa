/*
 * Pairs a field name with a message; the lower-case property names become the JSON keys.
 */
namespace PrileTor.Abstraction.Results
{
	public class ErrorObject
	{
        public string field { get; set; }
        public string defaultMessage { get; set; }

        public ErrorObject() { }
        public ErrorObject(string field, string message) { this.field = field; this.defaultMessage = message; }
    } 
}
