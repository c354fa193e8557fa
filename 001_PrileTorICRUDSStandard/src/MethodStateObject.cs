/*
 * Async state that bundles the delegate that started a call with its inputs, for the callback.
 */
using System;

namespace PrileTor.ICRUDS.Standard
{
    public class MethodStateObject
    {
        public Object DelegateObject { get; set; }
        public SearchInput SearchInput { get; set; }

        public MethodInput MethodInput { get; set; }
    }
}
