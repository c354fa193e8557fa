using System;
using System.Collections.Generic;

#if XAMARIN_IOS
#elif XAMARIN_ANDROID
#elif WINDOWS_PHONE_APP
#elif WINDOWS_PHONE
#elif ANGULARJS
#elif ANGULAR2
#else
using System.ServiceModel;
#endif

namespace PrileTor.ICRUDS.Standard.Controller
{
    public abstract class WCFCRUDController<T> : CRUDController<T>, IWCFService<T>
        where T : class
    {
		#region Constructor
		
        public WCFCRUDController() : base()
        {

        }
		
        #endregion Constructor
		
        #region IWCFService contract Methods

        // ContentMethod Methods

        /// Simply MethodContent returning a Content object for parameter or return values.
        public virtual T MethodContent(T contentObject, string target)
        {
            throw (new NotImplementedException());
        }


        // ContentMethodList Methods

        /// Simply MethodContentList returning a list or Content objects for parameter or return values.
        public virtual List<T> MethodContentList(List<T> contentObjects, string target)
        {
            throw (new NotImplementedException());
        }


        // MethodSearch Methods

        ///Simply MethodSearch, a service method case requiring parameter and returning Content object.
        public virtual T MethodSearch(SearchInput searchInputObject, string target)
        {
            throw (new NotImplementedException());
        }


        // MethodSearchList Methods

        ///Simply MethodSearchList, a service method case requiring a SearchInput parameter and returning a list of Content objects.        
        public virtual List<T> MethodSearchList(SearchInput searchInputObject, string target)
        {
            throw (new NotImplementedException());
        }


        // MethodSearchObject Methods

        ///Simply MethodSearchObject, a service method case requiring SearchInput parameter and returning object value.       
        public virtual object MethodSearchObject(SearchInput searchInputObject, string target)
        {
            throw (new NotImplementedException());
        }
        #endregion IWCFService contract Methods
    }
}
