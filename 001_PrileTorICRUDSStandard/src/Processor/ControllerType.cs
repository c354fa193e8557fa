namespace PrileTor.ICRUDS.Standard.Processor
{
    public enum ControllerType
    {
        TCPController, HTTPController
    }
}
