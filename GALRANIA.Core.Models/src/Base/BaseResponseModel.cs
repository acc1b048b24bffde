using GALRANIA.Core.Common.Keys.Enums;

namespace GALRANIA.Core.Models.Base
{
    /// <summary>
    /// Base of every response envelope. Code starts at 0 (UnknownError), so a reply that nobody
    /// marked as successful never reads as Success.
    /// </summary>
    public class BaseResponseModel
    {
        public WebApiErrorCode Code { get; set; }
        public string Message { get; set; }
    }
}
