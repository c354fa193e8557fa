namespace PrileTor.ICRUDS.Standard.CRUDS
{
  /// <summary>
  /// JSON reply envelope for single-object calls; contents holds the object.
  /// </summary>
  public class CRUDSObjectResponse<T> : CRUDSResponse
  {
    public T? contents { get; set; }
  }
}
