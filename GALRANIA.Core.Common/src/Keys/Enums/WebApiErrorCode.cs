namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Result code of a service call. Success is -1.
    /// </summary>
    public enum WebApiErrorCode
    {
        Success = -1,
        UnknownError,
        NoInternet,
        DatabaseError,
        InvalidServerResponse,
        DataProcessRequestTimeout
    }

    /// <summary>
    /// The login check's name for the successful result code.
    /// </summary>
    public static class ResponseStatusEnum
    {
        public const WebApiErrorCode Successful = WebApiErrorCode.Success;
    }
}
