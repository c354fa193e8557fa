/*
 * Single-record envelope whose content is typed object, so it accepts any value regardless of T;
 * errors stay null unless supplied.
 */
using System.Collections.Generic; 

namespace PrileTor.Abstraction.Results
{
	public class ResultObject<T> : Result<T>
	{
		public object content { get; set; }

		public ResultObject()
			: base()
		{
		}

		public ResultObject(object content)
			: base()
		{
            this.content = content; 
		}

		public ResultObject(object content, List<ErrorObject> errors)
			: base()
		{
            this.content = content;
            this.errors = errors; 
		}
	} 
}
