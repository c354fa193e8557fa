/*
 * Base envelope that holds only the errors list, null until assigned.
 */
using System.Collections.Generic; 

namespace PrileTor.Abstraction.Results
{
	public abstract class Result<T>
	{ 
		public List<ErrorObject> errors;

		protected Result()
		{ 
		} 
	} 
}
