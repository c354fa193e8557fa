/*
 * Non-generic form of the content response that holds its content as an untyped Object.
 */
using System;

namespace PrileTor.ICRUDS.Standard.CRUDS
{
    public class CRUDSObjectResponse : CRUDSResponse
    {
        public Object content { get; set; }
    }
}
