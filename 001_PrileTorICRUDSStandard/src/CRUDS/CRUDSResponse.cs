/*
 * Carries an array of error entries, each pairing a field with a default message.
 */
namespace PrileTor.ICRUDS.Standard.CRUDS
{
    public class CRUDSResponse
    {
        public ErrorObject[] errors { get; set; }
    }

    public class ErrorObject
    {
        public string field { get; set; }
        public string defaultMessage { get; set; }
    }
}
