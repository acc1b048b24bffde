/*
 * Platform contract that reports whether internet access is available.
 */
namespace GALRANIA.Core.Common.Interfaces
{
    public interface INetworkStatus
    {
        bool IsInternet();
    }
}
