/*
 * Event payload for HttpServiceClient replies: the operation, the response body or a failure text,
 * and a target that HttpServiceClient always leaves null.
 */
using System;

namespace PrileTor.ICRUDS
{
    public class HttpResponseEventArgument: EventArgs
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
