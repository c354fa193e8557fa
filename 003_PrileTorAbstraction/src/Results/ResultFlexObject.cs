/*
 * Single-content envelope with a record total, used by the flex list replies; the constructors
 * that take no total leave it at 0.
 */
using System.Collections.Generic; 

namespace PrileTor.Abstraction.Results
{
	public class ResultFlexObject<T>:ResultObject<T> where T:class
	{ 
		public long total { get; set; }
        
        

		public ResultFlexObject(object content)
			: base(content)
		{
            total = 0;
		}

		public ResultFlexObject(object content, long total)
            : base(content)
        {
            this.total = total; 
        }

		public ResultFlexObject(object content, long total, List<ErrorObject> errors)
			: base(content, errors)
		{
            this.total = total; 
		}
	} 
}
