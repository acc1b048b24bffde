/*
 * Produces the complete serialized envelope text for one service call.
 */
namespace GALRANIA.Core.Services.BrarafenFiling.SoapRequests
{
    public interface ISoapRequest
    {
        string GetRawString();
    }
}
