/*
 * Extends IEmptyService<T> with two operations taking a target string, one returning a single T
 * and one a List<T>.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    [ServiceContract(Name = "IWCFEmptyService", Namespace = "http://contracts.example/cruds/")]
    public interface IWCFEmptyService<T>
        : IEmptyService<T>
        where T : class
    {
        [OperationContract()]
        T MethodContent(string target);

        [OperationContract()]
        List<T> MethodContentList(string target);
    }
}
