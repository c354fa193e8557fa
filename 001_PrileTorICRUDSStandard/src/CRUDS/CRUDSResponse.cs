namespace PrileTor.ICRUDS.Standard.CRUDS
{
    public class CRUDSResponse
    {
        /// <summary>
        /// Null unless assigned; check before iterating.
        /// </summary>
        public ErrorObject[] errors { get; set; }
    }

    public class ErrorObject
    {
        public string Name { get; set; }
        public string Message { get; set; }
    }
}
