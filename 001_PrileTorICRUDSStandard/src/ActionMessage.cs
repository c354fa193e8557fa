/*
 * Carries a progress text and the operation it belongs to, for message events.
 */
namespace PrileTor.ICRUDS.Standard
{
    public class ActionMessage
    {
        public string Message { get; set; }
        public MethodType MethodType { get; set; }
    }
}
