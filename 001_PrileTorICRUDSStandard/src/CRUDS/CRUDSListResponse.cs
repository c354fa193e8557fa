/*
 * Envelope that list replies are deserialized into; contents carries the items.
 */
using System.Collections.Generic;

namespace PrileTor.ICRUDS.Standard.CRUDS
{
  public class CRUDSListResponse<T> : CRUDSResponse
  {
    public List<T>? contents { get; set; }
  }
}
