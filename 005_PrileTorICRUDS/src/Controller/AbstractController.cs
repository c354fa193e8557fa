namespace PrileTor.ICRUDS.Controller
{
    /// <summary>
    /// Abstract controller
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractController<T> where T : class{
        /// <summary>
        /// CRUDS sources
        /// </summary>
        /// <returns></returns>
        protected virtual object CRUDSource()
        {
            // The base returns null; subclasses override it to expose their transport object.
            return null;
        }
    }
}
