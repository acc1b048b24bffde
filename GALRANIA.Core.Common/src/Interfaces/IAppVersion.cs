/*
 * Platform contract for app version, build, device name, OS details and a mail line ending.
 */
namespace GALRANIA.Core.Common.Interfaces
{
    public interface IAppVersion
    {
        string GetAppVersion();
        string GetAppVersionBuild();
        string GetDeviceName();
        string GetOs();
        string MailEol();
        int GetOsMajorVersion();
    }
}
