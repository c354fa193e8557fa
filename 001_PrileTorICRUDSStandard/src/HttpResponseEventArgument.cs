/*
 * Event data for HTTP results: the operation, the response body or failure text, and an optional
 * target that defaults to null.
 */
using System;

namespace PrileTor.ICRUDS.Standard
{
    public class HttpResponseEventArgument : EventArgs
    {
        public string Target { get; set; }
        public MethodType MethodType { get; set; }
        public string ResponseContent { get; set; }

        public HttpResponseEventArgument(MethodType methodType, string responseContent, string target = null)
        {
            Target = target;
            MethodType = methodType;
            ResponseContent = responseContent;
        }

    }


}
