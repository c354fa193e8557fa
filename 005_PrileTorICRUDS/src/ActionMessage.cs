/*
 * Progress note carrying text and its operation, passed to OnMessage.
 */
namespace PrileTor.ICRUDS
{
    public class ActionMessage
    {
        public string Message { get; set; }
        public MethodType MethodType { get; set; }
    }
}
