using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard
{
    /// <summary>
    /// Adds a list operation with no arguments to the no-argument CRUD set.
    /// </summary>
    public interface IEmptyCRUDL<T> : IEmptyCRUD<T>
    {
        /// <summary>
        /// List method
        /// </summary>
        /// <returns></returns>
        List<T> List();
    }

    /// <summary>
    /// A single named operation identified only by a target string.
    /// </summary>
    public interface IEmptyCRUDM
    {
        /// <summary>
        /// Method method
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        object EmptyMethod(string target);
    }

    /// <summary>
    /// CRUD operations with no arguments. Any record or id the operations need is not passed in
    /// through these calls.
    /// </summary>
    public interface IEmptyCRUD<T>
    {
        /// <summary>
        /// Create method
        /// </summary>
        /// <returns></returns>
        T Create();
        /// <summary>
        /// Read method
        /// </summary>
        /// <returns></returns>
        T Read();
        /// <summary>
        /// Update method
        /// </summary>
        /// <returns></returns>
        T Update();
        /// <summary>
        /// Delete method
        /// </summary>
        /// <returns></returns>
        T Delete();
    }
}
