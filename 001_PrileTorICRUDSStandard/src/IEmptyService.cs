/*
 * Declares a WCF service contract over a reference type T whose parameterless create, read,
 * update, delete and list operations return T or List<T>.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    [ServiceContract(Name = "IEmptyService", Namespace = "http://contracts.example/cruds/")]
    public interface IEmptyService<T>
        : IEmptyCRUDL<T>
        where T : class
    {

        [OperationContract()]
        T Create();
      
        [OperationContract()]
        T Read();

        [OperationContract()]
        T Update();

        [OperationContract()]
        T Delete();

        [OperationContract()]
        List<T> List();

        /// <summary>
        /// The only operation here taking an input; its result is typed object rather than T.
        /// </summary>
        [OperationContract()]
        object EmptyMethod(string target);

    }
}
