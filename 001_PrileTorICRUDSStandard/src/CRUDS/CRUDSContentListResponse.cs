/*
 * Adds a typed item list to the base response, plus a separate 64-bit total that is set on its own
 * rather than taken from the list's length.
 */
using System;
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard.CRUDS
{
    public class CRUDSContentListResponse<T> : CRUDSResponse
    {
        public List<T> contents { get; set; }

        public Int64 total { get; set; }
    }
}
