/*
 * Outcome of a ServiceClient call; on failure Exception is true and ExceptionMessage holds the
 * error text.
 */
using System;

namespace PrileTor.ICRUDS
{
    public class MethodEventArgs: EventArgs
    {
        public SearchInput SearchInput { get; set; }
        public MethodInput MethodInput { get; set; }
        public MethodType MethodType { get; set; }
        public string ExceptionMessage { get; set; }
        public bool Exception { get; set; }
    }
}
