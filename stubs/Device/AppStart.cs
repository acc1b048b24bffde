// Device stand-in (the Android head can't be built here): the app's part of the phone. It points the app's
// service URLs at the server, registers the platform implementations of the app's (007) DependencyService
// interfaces and creates the real App.
using System;
using System.Threading.Tasks;
using BraraFen.Standard;
using BraraFen.Standard.Interfaces;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Services.Keys;
using Xamarin.Forms;

namespace Phone
{
    partial class DeviceHost
    {
        // The server stand-in's routes under its root URL; the API's comes from the resolver.
        static partial void ConfigureServer(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            url = url.TrimEnd('/');
            ServiceConstants.SoapUrl = url + "/resolver";
            ServiceConstants.TestBaseUrl = url + "/testapi";
            ServiceConstants.FilingServiceUrl = url + "/filing";
        }

        static partial void RegisterAppServices(DeviceOptions options)
        {
            DependencyService.RegisterSingleton<IEnvironment>(new EnvironmentService(options));
            DependencyService.RegisterSingleton<IShare>(new ShareService(options.Tablet));
            DependencyService.RegisterSingleton<ICheckPermission>(new CheckPermission());
            DependencyService.RegisterSingleton<ILocationService>(new LocationService());
            DependencyService.RegisterSingleton<IFileUtils>(new FileUtils());
        }

        // As the Android head does: the app gets the platform's assembly.
        static partial void CreateApp(ref Application app) => app = new App(typeof(DeviceHost).Assembly);
    }

    sealed class EnvironmentService : IEnvironment
    {
        readonly DeviceOptions _options;
        public EnvironmentService(DeviceOptions options) { _options = options; }

        public Theme GetOperatingSystemTheme()
        {
            var theme = _options.Dark ? Theme.Dark : Theme.Light;
            DeviceHost.Print("THEME: " + theme);
            return theme;
        }

        public Task<Theme> GetOperatingSystemThemeAsync() => Task.FromResult(GetOperatingSystemTheme());
    }

    sealed class ShareService : IShare
    {
        readonly bool _tablet;
        public ShareService(bool tablet) { _tablet = tablet; }
        public Task Show(string title, string message, string filePath)
        {
            DeviceHost.Print($"SHARE: {title} | {message} | {filePath}");
            return Task.CompletedTask;
        }
        // Orientation notifications and safe areas are iOS matters; the phone never sends any.
        public void ObserveOrientationDidChange(Action<IDisposable> callback) { }
        public double GetBottomSafeAreaInsets() => 0;
        public Orientation GetDeviceOrientation() => _tablet ? Orientation.LandscapeLeft : Orientation.Portrait;
        public void RecoverTintColor() { }
    }

    sealed class CheckPermission : ICheckPermission
    {
        public bool CheckPhoneStateReadPermission() => true;
    }

    sealed class LocationService : ILocationService
    {
        public void OpenGeolocationSettings() => DeviceHost.Print("OPEN SETTINGS: location");
        public void OpenAppSettings() => DeviceHost.Print("OPEN SETTINGS: app");
    }

    sealed class FileUtils : IFileUtils
    {
        public void OpenFile(string filePath) => DeviceHost.Print("OPEN FILE: " + filePath);
    }
}
