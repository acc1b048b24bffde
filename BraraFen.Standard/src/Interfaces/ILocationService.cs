/*
 * Opens the device's location settings or this app's settings page.
 */
namespace BraraFen.Standard.Interfaces
{
    public interface ILocationService
    {
        void OpenGeolocationSettings();
        void OpenAppSettings();
    }
}
