using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS {
    /// <summary>
    /// IService
    /// </summary>
    [ServiceContract(Name = "IService", Namespace = "http://www.sample-vendor.example/cruds/")]
    public interface IServiceAsync<T> where T : class {
        /// <summary>
        /// BeginCreate
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCreate(T contentObject, AsyncCallback cb, object state);
        /// <summary>
        /// EndCreate
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        T EndCreate(IAsyncResult iResult);
        /// <summary>
        /// BeginRead
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRead(object id, AsyncCallback cb, object state);
        /// <summary>
        /// EndRead
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        T EndRead(IAsyncResult iResult);
        /// <summary>
        /// BeginUpdate
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdate(T contentObject, AsyncCallback cb, object state);
        /// <summary>
        /// EndUpdate
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        T EndUpdate(IAsyncResult iResult);
        /// <summary>
        /// BeginDelete
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDelete(T contentObject, AsyncCallback cb, object state);
        /// <summary>
        /// EndDelete
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        T EndDelete(IAsyncResult iResult);
        /// <summary>
        /// BeginList
        /// </summary>
        /// <param name="searchInput"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginList(SearchInput searchInput, AsyncCallback cb, object state);
        /// <summary>
        /// EndList
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        List<T> EndList(IAsyncResult iResult);
        /// <summary>
        /// BeginMethod
        /// </summary>
        /// <param name="target"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethod(string target, AsyncCallback cb, object state);
        /// <summary>
        /// EndMethod
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        object EndMethod(IAsyncResult iResult);
        /// <summary>
        /// BeginMethodObject
        /// </summary>
        /// <param name="contentObject"></param>
        /// <param name="target"></param>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodObject(object contentObject, string target, AsyncCallback cb, object state);
        /// <summary>
        /// EndMethodObject
        /// </summary>
        /// <param name="iResult"></param>
        /// <returns></returns>
        object EndMethodObject(IAsyncResult iResult);
    }
}
