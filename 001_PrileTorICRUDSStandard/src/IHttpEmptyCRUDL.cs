/*
 * Extends the parameterless string CRUD interface with a List operation that also returns a
 * string.
 */
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    public interface IHttpEmptyCRUDL : IHttpEmptyCRUD
        
    {
        

        string List();

    }
}
