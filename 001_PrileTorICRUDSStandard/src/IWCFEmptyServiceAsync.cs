/*
 * Asynchronous Begin/End counterpart of IWCFEmptyService<T>, using the same contract Name and
 * Namespace; it builds on IEmptyServiceAsync<T> and adds target-taking calls that yield a single T
 * or a List<T>.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    [ServiceContract(Name = "IWCFEmptyService", Namespace = "http://contracts.example/cruds/")]
    public interface IWCFEmptyServiceAsync<T>
        : IEmptyServiceAsync<T>
        where T : class
    {
        /// <summary>
        /// The target argument comes before the callback and state, following the Begin parameter
        /// order.
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContent(string target, AsyncCallback asyncCallback, object state);
        T EndMethodContent(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginMethodContentList(string target, AsyncCallback asyncCallback, object state);
        List<T> EndMethodContentList(IAsyncResult asyncResult);
    }
}
