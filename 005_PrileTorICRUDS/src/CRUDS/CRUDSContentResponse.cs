namespace PrileTor.ICRUDS.CRUDS
{
    /// <summary>
    /// CRUDS content response
    /// </summary>
    /// <typeparam name="T">Content</typeparam>
    public class CRUDSContentResponse<T> : CRUDSResponse
    {
        /// <summary>
        /// Content content property
        /// </summary>
        public T content { get; set; }
        /// <summary>
        /// CRUDS content  response
        /// </summary>
        public CRUDSContentResponse() { }
    }
}
