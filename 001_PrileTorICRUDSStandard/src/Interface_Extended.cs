/*
 * HTTP-side contracts where listing takes a query string and returns a string, instead of
 * SearchInput and List<T>.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PrileTor.ICRUDS.Standard
{
    public interface IHttpCRUDL
    {
        string List(string queryObject);
    }

    public interface IHttpCRUDM
    {
        object Method(string target);

        object MethodObject(object contentObject, string target);
    }
}
