/*
 * Event data for async results: the inputs, the operation, and an Exception flag with its message,
 * which are set when the call failed.
 */
using System;

namespace PrileTor.ICRUDS.Standard
{
    public class MethodEventArgs : EventArgs
    {
        public SearchInput SearchInput { get; set; }
        public MethodInput MethodInput { get; set; }

        public MethodType MethodType { get; set; }
        public string ExceptionMessage { get; set; }
        public bool Exception { get; set; }
    }

}
