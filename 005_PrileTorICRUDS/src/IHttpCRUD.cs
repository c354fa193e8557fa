namespace PrileTor.ICRUDS {
    /// <summary>
    /// IHttpCRUD contains Create, Read, Update, and Delete methods. Created so that T cannot be bounded in Http CRUD.
    /// </summary>
    public interface IHttpCRUD {
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        string Create(string contentObject);
        /// <summary>
        /// Read
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        string Read(string id);
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        string Update(string contentObject);
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="contentObject"></param>
        /// <returns></returns>
        string Delete(string contentObject);
    }
}
