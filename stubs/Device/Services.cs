// Device stand-in (the Android head can't be built here): the platform's implementations of the shared library's
// DependencyService interfaces (001 GALRANIA.Core.Common.Interfaces), registered before the app is created.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys.Enums;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Phone
{
    partial class DeviceHost
    {
        static partial void RegisterServices(DeviceOptions options)
        {
            DependencyService.RegisterSingleton<IToast>(new Toast());
            DependencyService.RegisterSingleton<ITextMeasuring>(new TextMeasuring(options.Tablet));
            DependencyService.RegisterSingleton<ISaveAndLoad>(new SaveAndLoad());
            DependencyService.RegisterSingleton<IAppVersion>(new AppVersion(options.Tablet));
            DependencyService.RegisterSingleton<IShareLink>(new ShareLink());
            DependencyService.RegisterSingleton<INetworkStatus>(new NetworkStatus());
            RegisterAppServices(options);
        }

        static partial void RegisterAppServices(DeviceOptions options);

        static partial void SetOnline(bool online) => CrossConnectivity.Current.IsConnected = online;
    }

    sealed class Toast : IToast
    {
        public Task<int> ShowToast(ToastType type, string message, uint timeMSec)
        {
            // Only prints the message and completes at once with 0; no toast appears and timeMSec
            // is ignored.
            DeviceHost.Print("TOAST: " + message);
            return Task.FromResult(0);
        }
    }

    sealed class TextMeasuring : ITextMeasuring
    {
        readonly bool _tablet;
        public TextMeasuring(bool tablet) { _tablet = tablet; }
        static double Font(NamedSize size) => Xamarin.Forms.Device.GetNamedSize(size, typeof(Label));
        public double CalculateWidth(string text, NamedSize fontSize) => PlatformServices.TextSize(text, Font(fontSize)).Width;
        public double CalculateHeight(string text, NamedSize fontSize) => PlatformServices.TextSize(text, Font(fontSize)).Height;
        public double ScreenSizeInInches() => _tablet ? 10.1 : 6.1;
        public Size ScreenSizeInFormPixels() => Xamarin.Forms.Device.Info.ScaledScreenSize;
    }

    /// <summary>Files of the app in the phone's data folder.</summary>
    sealed class SaveAndLoad : ISaveAndLoad
    {
        static string Folder => Directory.CreateDirectory(Path.Combine(DeviceHost.DataDir, "files")).FullName;

        public string AppPath(string pathFile) => Path.Combine(Folder, pathFile);

        public async Task SaveFile(string fileName, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AppPath(fileName)));
            await File.WriteAllBytesAsync(AppPath(fileName), data);
        }

        public async Task<byte[]> LoadFile(string fileName) => File.Exists(AppPath(fileName)) ? await File.ReadAllBytesAsync(AppPath(fileName)) : null;

        public async Task<FileTextAndPath> LoadTextFile(string fileName) =>
            File.Exists(AppPath(fileName)) ? new FileTextAndPath { Text = await File.ReadAllTextAsync(AppPath(fileName)), Path = AppPath(fileName) } : null;

        /// <summary>
        /// Prints the title and full path instead of opening any viewer.
        /// </summary>
        public void OpenFileWithDefaultOsViewer(string fileName, string title) => DeviceHost.Print($"OPEN FILE: {title} {AppPath(fileName)}");

        public void RemoveAllFilesInLocalStorage(string fileMaskStart)
        {
            foreach (var file in Directory.GetFiles(Folder).Where(f => Path.GetFileName(f).StartsWith(fileMaskStart ?? string.Empty)))
                File.Delete(file);
        }

        public void RemoveFile(string filename)
        {
            if (File.Exists(AppPath(filename))) File.Delete(AppPath(filename));
        }
    }

    sealed class AppVersion : IAppVersion
    {
        readonly bool _tablet;
        public AppVersion(bool tablet) { _tablet = tablet; }
        public string GetAppVersion() => "1.0.0";
        public string GetAppVersionBuild() => "1.0.0 (1)";
        public string GetDeviceName() => _tablet ? "Device stand-in tablet" : "Device stand-in phone";
        public string GetOs() => "Android " + GetOsMajorVersion();
        public string MailEol() => "\n";
        public int GetOsMajorVersion() => 13;
    }

    sealed class ShareLink : IShareLink
    {
        /// <summary>
        /// Prints the address instead of opening it.
        /// </summary>
        public void OpenUri(string url) => DeviceHost.Print("OPEN URI: " + url);
        public bool CanOpenUri(string url) => Xamarin.Essentials.Launcher.CanOpenAsync(url).Result;
    }

    sealed class NetworkStatus : INetworkStatus
    {
        public bool IsInternet() => CrossConnectivity.Current.IsConnected;
    }
}
