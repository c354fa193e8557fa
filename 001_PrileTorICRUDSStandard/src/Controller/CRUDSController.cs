/*
 * Base for class types; its CRUDSource hook yields null unless overridden.
 */
namespace PrileTor.ICRUDS.Standard.Controller
{
  public abstract class CRUDSController<T> where T : class
  {
    #region[Protected/Abstract/Virtual routines]
    protected virtual object? CRUDSource()
    {
      return null;
    }
    #endregion
  }
}
