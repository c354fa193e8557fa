/*
 * Async state letting a callback recover its delegate and the call's input.
 */
namespace PrileTor.ICRUDS
{
    public class MethodStateObject
    {
        public object DelegateObject { get; set; }
        public SearchInput SearchInput { get; set; }
        public MethodInput MethodInput { get; set; }
    }
}
