using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.ServiceModel;

//Namespace for ICRUDLS interface
namespace PrileTor.ICRUDS
{
    /// <summary>
    ///ICRUDL  is a base interface that provides asynchronous method 
    ///Create and Read
    /// </summary>
    /// <typeparam name="T">Type parameter for input</typeparam> 
    public interface ICRUDL<T> where T : class
    {
        Task<T> CreateAsync(T contentObj);
        /// <summary>
        /// The id is typed object, so any key type can be passed; its expected form is left to the
        /// implementation.
        /// </summary>
        Task<T> ReadAsync(object id);
    }

    /// <summary>
    /// ICRUD extends the functionality of ICRUDL by adding Update and Delete 
    /// Methods
    /// </summary>
    /// <typeparam name="T">Type parameter for input</typeparam>
    public interface ICRUD<T> : ICRUDL<T> where T: class
    {
        Task<T> UpdateAsync(T contentObj);
        Task<T> DeleteAsync(T contentObj);
    }

    /// <summary>
    /// ICRUDM extends the functionality of ICRUD by adding special list related functionalities 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ICRUDM<T> : ICRUD<T> where T: class
    {
        Task<List<T>> ListAsync(object criteria);
        Task<object> Method(string target);
        /// <summary>
        /// The generic O lets a caller pass any argument type, but the result is always typed as T,
        /// with target choosing the operation.
        /// </summary>
        Task<T> MethodObj<O>(O obj, string target);

    }
}
