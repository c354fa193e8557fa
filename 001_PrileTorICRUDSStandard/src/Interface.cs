/*
 * Defines the WCF service contracts for generic CRUD, list and named-method calls, in both
 * synchronous and Begin/End asynchronous form. IService repeats its base members to mark them as
 * OperationContract. IServiceAsync and IWCFServiceAsync share Name and namespace with their sync
 * versions, so both describe the same wire contract. IWCFService adds operations for lists, search
 * input and content objects.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    [ServiceContract]
    public interface ICRUD<T>
    {
        /// <summary>
        /// The id is typed as object, so any key type can be passed, but it must be serializable by
        /// the binding in use.
        /// </summary>
        T Read(System.Object id);

        T Create(T contentObject);

        T Update(T contentObject);

        T Delete(T contentObject);
    }

    [ServiceContract]
    public interface ICRUDL<T> : ICRUD<T>
    {
        /// <summary>
        /// Extends basic CRUD with a query that returns many objects chosen by a SearchInput.
        /// </summary>
        List<T> List(SearchInput searchInput);
    }

    /// <summary>
    /// Lets callers invoke server-side behaviour by a target name, with or without a content
    /// object.
    /// </summary>
    [ServiceContract]
    public interface ICRUDM<T> where T : class
    {
        object Method(string target);

        object MethodObject(object contentObject, string target);
    }

    /// <summary>
    /// Each inherited member is declared again here, hiding the base one, so that it can carry
    /// OperationContract.
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://contracts.example/cruds/", Name = "IService")]
    public interface IService<T> : ICRUDL<T>, ICRUD<T>, ICRUDM<T> where T : class
    {
        [OperationContract]
        T Create(T contentObject);

        [OperationContract]
        T Read(System.Object id);

        [OperationContract]
        T Update(T contentObject);

        [OperationContract]
        T Delete(T contentObject);

        [OperationContract]
        List<T> List(SearchInput searchInput);

        [OperationContract]
        object Method(string target);

        [OperationContract]
        object MethodObject(object contentObject, string target);
    }

    /// <summary>
    /// Because it shares Name "IService" and the namespace with IService, a client can call the
    /// same service through these Begin/End pairs.
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://contracts.example/cruds/", Name = "IService")]
    public interface IServiceAsync<T> where T : class
    {
        /// <summary>
        /// With AsyncPattern set, WCF pairs BeginCreate with EndCreate by name, so each End method
        /// must keep the name of its Begin partner and take the IAsyncResult it returned.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, object state);

        T EndCreate(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRead(System.Object id, AsyncCallback cb, object state);

        T EndRead(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdate(T contentObject, AsyncCallback cb, object state);

        T EndUpdate(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDelete(T contentObject, AsyncCallback cb, object state);

        T EndDelete(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginList(SearchInput searchInput, AsyncCallback cb, object state);

        List<T> EndList(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethod(string target, AsyncCallback cb, object state);

        object EndMethod(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodObject(object contentObject, string target, AsyncCallback cb, object state);

        object EndMethodObject(IAsyncResult iResult);
    }

    /// <summary>
    /// Has every IService operation plus five more, exposed under the separate contract name
    /// "IWCFService".
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://contracts.example/cruds/", Name = "IWCFService")]
    public interface IWCFService<T> : IService<T>, ICRUDL<T>, ICRUD<T>, ICRUDM<T> where T : class
    {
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

    /// <summary>
    /// Inherits every Begin/End pair of IServiceAsync, and adds pairs for the five IWCFService
    /// extras under the same "IWCFService" name.
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://contracts.example/cruds/", Name = "IWCFService")]
    public interface IWCFServiceAsync<T> : IServiceAsync<T> where T : class
    {
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContent(T contentObject, string target, AsyncCallback asyncCallback, object state);

        T EndMethodContent(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContentList(List<T> contentObjects, string target, AsyncCallback cb, object state);

        List<T> EndMethodContentList(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearch(SearchInput searchInputObject, string target, AsyncCallback cb, object state);

        T EndMethodSearch(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearchList(SearchInput searchInputObject, string target, AsyncCallback cb, object state);

        List<T> EndMethodSearchList(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodSearchObject(SearchInput searchInputObject, string target, AsyncCallback cb, object state);

        object EndMethodSearchObject(IAsyncResult asyncResult);
    }
}
