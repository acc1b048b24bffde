// Device stand-in (the Android head can't be built here): the platform services Xamarin.Forms asks of the phone
// (named sizes, timers, main-thread calls, native sizes of text, theme), its screen and its animation ticker.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly UiThread _ui;
        readonly DeviceOptions _options;
        static readonly HttpClient Http = new HttpClient();

        public PlatformServices(UiThread ui, DeviceOptions options) { _ui = ui; _options = options; }

        public bool IsInvokeRequired => !_ui.IsCurrent;
        public OSAppTheme RequestedTheme => _options.Dark ? OSAppTheme.Dark : OSAppTheme.Light;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(action);
        public Ticker CreateTicker() => new UiTicker(_ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;

        // Android's sp sizes for the named sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await Http.GetStreamAsync(uri, cancellationToken);

        // Only images from the web would cache here; the app shows none.
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the address; Xamarin.Forms on Android starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceHost.Print("OPEN URI: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Post(() => { if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose(); }),
                null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => DeviceHost.Print("QUIT APPLICATION");

        // A plausible size: text at the font size wraps within the width constraint; other views get a touch target.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = DeviceHost.TextOf(view);
            var fontSize = view is IFontElement f && f.FontSize > 0 ? f.FontSize : 14;
            return new SizeRequest(text == null ? new Size(Math.Min(48, widthConstraint), Math.Min(48, heightConstraint)) : TextSize(text, fontSize, widthConstraint));
        }

        public static Size TextSize(string text, double fontSize, double widthConstraint = double.PositiveInfinity)
        {
            double charWidth = fontSize * 0.55, width = 0, rows = 0;
            foreach (var line in (text ?? string.Empty).Split('\n'))
            {
                var w = Math.Max(1, line.Length) * charWidth;
                rows += widthConstraint > 0 && !double.IsInfinity(widthConstraint) ? Math.Ceiling(w / widthConstraint) : 1;
                width = Math.Max(width, Math.Min(w, widthConstraint));
            }
            return new Size(width, rows * fontSize * 1.3);
        }
    }

    sealed class UiTicker : Ticker
    {
        readonly UiThread _ui;
        Timer _timer;
        public UiTicker(UiThread ui) { _ui = ui; }
        protected override void EnableTimer() => _timer = new Timer(_ => _ui.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    sealed class ScreenInfo : DeviceInfo
    {
        readonly Size _size;
        public ScreenInfo(Size size) { _size = size; }
        public override Size PixelScreenSize => new Size(_size.Width * ScalingFactor, _size.Height * ScalingFactor);
        public override Size ScaledScreenSize => _size;
        /// <summary>
        /// Fixed at 2 here, while Android's device info reads the display density, so
        /// PixelScreenSize is always twice ScaledScreenSize.
        /// </summary>
        public override double ScalingFactor => 2.0;
    }

    // The phone's system styles (Device.Styles keys) that an Application merges in.
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                d[key] = new Style(typeof(Label));
            return d;
        }
    }
}
