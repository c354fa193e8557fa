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
    public abstract class WCFEmptyCRUDController<T> : EmptyCRUDController<T>, IWCFEmptyService<T>
        where T : class
    {
		#region Constructor
		
        public WCFEmptyCRUDController() : base()
        {

        }
		
        #endregion Constructor
		
        #region IWCFService contract Methods

        // ContentMethod Methods

        /// Simply MethodContent returning a Content object for parameter or return values.
        public virtual T MethodContent(string target)
        {
            throw (new NotImplementedException());
        }


        // ContentMethodList Methods

        /// Simply MethodContentList returning a list or Content objects for parameter or return values.
        public virtual List<T> MethodContentList(string target)
        {
            throw (new NotImplementedException());
        }

        #endregion IWCFService contract Methods
    }
}
