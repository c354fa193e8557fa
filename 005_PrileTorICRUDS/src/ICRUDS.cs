/*
 * Declares WCF service contracts for a content type T that add synchronous operations on top of
 * the Task-based ICRUDL, ICRUD and ICRUDM interfaces. IService adds synchronous create, read,
 * update, delete and list operations plus target-string methods. IWCFService extends IService with
 * operations that pair a target string with content, a content list or a SearchInput.
 * IWCFServiceAsync offers those same five target operations as Begin/End pairs. IWCFService and
 * IWCFServiceAsync share one contract Name and Namespace, so they present the same contract name
 * in synchronous and asynchronous form.
 */
using System;
using System.Collections.Generic;
using PrileTor.ICRUDS.CRUDS;
using System.ServiceModel;

//Namespace for ICRUDLS interface
namespace PrileTor.ICRUDS
{
    /// <summary>
    /// A Microsoft WCF Synchronous Interface For <typeparamref name="T"/>  
    /// </summary>
    /// <typeparam name="T">
    /// Type Parameter.
    /// </typeparam>
    [ServiceContract(Name = "IService", Namespace = "http://www.sample-vendor.example/cruds/")]
    public interface IService<T> : ICRUDL<T>, ICRUD<T>, ICRUDM<T> where T : class
    {
        [OperationContract]
        T Create(T contentObject);
        [OperationContract]
        T Read(object id);
        [OperationContract]
        T Update(T contentObject);
        [OperationContract]
        T Delete(T contentObject);
        /// <summary>
        /// Takes a SearchInput instead of the untyped criteria that ListAsync accepts.
        /// </summary>
        [OperationContract]
        List<T> List(SearchInput searchInput);
        [OperationContract]
        object Method(string target);
        /// <summary>
        /// Returns object rather than T, so callers must cast the result themselves.
        /// </summary>
        [OperationContract]
        object MethodObject(object contentObject, string target);
    }
    
    /// <summary>
    /// A Microsoft WCF Async Interface for <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">
    /// Type Parameter.
    /// </typeparam>
    [ServiceContract(Name = "IWCFService", Namespace = "http://www.sample-vendor.example/cruds/")]
    
    public interface IWCFServiceAsync<T> : IServiceAsync<T> where T : class
    {
        /// <summary>
        /// With AsyncPattern set, WCF pairs this Begin method with the End method of the same name
        /// suffix, which carries no OperationContract of its own. The caller passes a callback and
        /// a state object, then passes the returned IAsyncResult to EndMethodContent to get the T
        /// result.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContent(T contentObject, string target, AsyncCallback asyncCallback, object state);
        T EndMethodContent(IAsyncResult asyncResult);

        /// <summary>
        /// Same Begin/End pairing; EndMethodContentList returns the processed list.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContentList(List<T> contentObjects, string target, AsyncCallback cb, object state);
        List<T> EndMethodContentList(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearch(SearchInput searchInputObject, string target, AsyncCallback cb, object state);
        T EndMethodSearch(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearchList(SearchInput searchInputObject, string target, AsyncCallback cb, object state);
        List<T> EndMethodSearchList(IAsyncResult asyncResult);

        /// <summary>
        /// Unlike the other search pairs, the End method here returns an untyped object.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearchObject(SearchInput searchInputObject, string target, AsyncCallback cb, object state);
        object EndMethodSearchObject(IAsyncResult asyncResult);
    }
    
    /// <summary>
    /// A Microsoft WCF Synchronous Interface for <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">
    /// Type Parameter.
    /// </typeparam>
    [ServiceContract(Name = "IWCFService", Namespace = "http://www.sample-vendor.example/cruds/")]
    public interface IWCFService<T>: IService<T>, ICRUDL<T>, ICRUD<T>, ICRUDM<T> where T: class
    {
        /// <summary>
        /// Synchronous form of BeginMethodContent/EndMethodContent; the same name lets both
        /// contracts map to one operation.
        /// </summary>
        [OperationContract]
        T MethodContent(T contentObject, string target);

        [OperationContract]
        List<T> MethodContentList(List<T> contentObjects, string target);

        [OperationContract]
        T MethodSearch(SearchInput searchInputObject, string target);

        [OperationContract]
        List<T> MethodSearchList(SearchInput searchInputObject, string target);
        [OperationContract]
        object MethodSearchObject(SearchInput searchInputObject, string target);

    }
}
