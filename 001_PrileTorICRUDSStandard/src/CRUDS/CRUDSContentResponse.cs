/*
 * Adds a single typed content item to the base response.
 */
namespace PrileTor.ICRUDS.Standard.CRUDS
{
    public class CRUDSContentResponse<T> : CRUDSResponse
    {
        public T content { get; set; }
    }
}
