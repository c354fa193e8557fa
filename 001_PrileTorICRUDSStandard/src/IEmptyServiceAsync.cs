/*
 * Mirrors IEmptyService<T> as Begin/End pairs for WCF's asynchronous pattern, and shares that
 * contract's Name and Namespace so it maps onto the same service contract. A caller starts each
 * call with Begin, passing a callback and state, then hands the returned IAsyncResult to the
 * matching End, which yields the result.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;


namespace PrileTor.ICRUDS.Standard
{
    [ServiceContract(Name = "IEmptyService", Namespace = "http://contracts.example/cruds/")]
    public interface IEmptyServiceAsync<T>
        where T : class
    {
        /// <summary>
        /// With AsyncPattern set, WCF pairs this method with EndCreate by name, so End methods
        /// carry no OperationContract of their own.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCreate(AsyncCallback cb, object state);
        T EndCreate(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginRead(AsyncCallback cb, object state);
        T EndRead(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdate(AsyncCallback cb, object state);
        T EndUpdate(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginDelete(AsyncCallback cb, object state);
        T EndDelete(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginList(AsyncCallback cb, object state);
        List<T> EndList(IAsyncResult iResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginEmptyMethod(string target, AsyncCallback cb, object state);
        object EndEmptyMethod(IAsyncResult iResult);
    }
}
