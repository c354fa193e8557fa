/*
 * List envelope that carries a page of records, a total count and the inherited errors. The total
 * defaults to 0, and errors stay null unless the three-argument constructor or an initializer sets
 * them.
 */
using System.Collections.Generic;

namespace PrileTor.Abstraction.Results
{
	public class ResultList<T> : Result<T>
	{
		public List<T> contents { get; set; }

		public long total { get; set; }

		public ResultList()
		{
			total = 0;
		}

		public ResultList(List<T> contents)
            :base()
		{
            this.contents = contents; 
		}

		public ResultList(List<T> contents, long total)
			: base()
		{
            this.contents = contents;
            this.total = total; 
		}

		public ResultList(List<T> contents, long total, List<ErrorObject> errors)
			: base()
		{
            this.contents = contents;
            this.total = total;
            this.errors = errors; 
		}
	}
}
