/*
 * Declares an abstract CRUD controller that also implements IWCFService, leaving five target-named
 * operations over single objects, lists and SearchInput queries for subclasses to implement.
 */
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Controller
{
    public abstract class WCFCRUDController<T> : CRUDController<T>, IWCFService<T> where T : class
    {
        public WCFCRUDController()
        {
        }

        public abstract T MethodContent(T contentObject, string target);

        public abstract List<T> MethodContentList(List<T> contentObjects, string target);

        public abstract T MethodSearch(SearchInput searchInputObject, string target);

        public abstract List<T> MethodSearchList(SearchInput searchInputObject, string target);

        public abstract object MethodSearchObject(SearchInput searchInputObject, string target);
    }
}
