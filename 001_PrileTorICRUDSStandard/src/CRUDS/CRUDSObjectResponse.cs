namespace PrileTor.ICRUDS.Standard.CRUDS
{
  /// <summary>
  /// JSON reply envelope for single-object calls; content holds the object.
  /// </summary>
  public class CRUDSObjectResponse<T> : CRUDSResponse
  {
    public T? content { get; set; }
  }
}
