/*
 * Platform contract to check whether a URL can be opened and to open it.
 */
namespace GALRANIA.Core.Common.Interfaces
{
    public interface IShareLink
    {
        void OpenUri(string url);
        bool CanOpenUri(string url);
    }
}
