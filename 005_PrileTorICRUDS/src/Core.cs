namespace PrileTor.ICRUDS
{

    /// <summary>
    /// Parameter Only Delegate.
    /// </summary>
    /// <param name="parameter"></param>
    public delegate void BoolParamDelegate(bool parameter);
}
