/*
 * Lists the kinds of controller that can be chosen, TCPController among them.
 */
namespace PrileTor.ICRUDS.Standard.Processor
{
    public enum ControllerType
    {
        TCPController, HTTPController, ServiceController, WCFServiceController, HttpClientController, HttpEmptyClientController, EmptyServiceController, WCFEmptyServiceController
    }
}
