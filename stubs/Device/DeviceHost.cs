// Device stand-in (the Android head can't be built here): starts the phone (UI thread, platform services,
// dialogs, the app's platform services) and the app on it; the host is the screen driver of the start and tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Phone
{
    public sealed class DeviceOptions
    {
        /// <summary>Root URL of the server stand-in, e.g. http://127.0.0.1:5080 (null: the app's defaults).</summary>
        public string Server;
        /// <summary>Offline: the phone starts without a connection.</summary>
        public bool Tablet, Dark, Offline;
        /// <summary>The phone's data folder, passed on as BRARAFEN_DATA_DIR; null: as set, else brarafen-device in the temp folder.</summary>
        public string DataDir;
        /// <summary>Where the phone prints (toasts, alerts, pages); null: the console.</summary>
        public TextWriter Out;
    }

    public sealed partial class DeviceHost
    {
        static readonly object Gate = new object();
        static UiThread _ui;
        static Dialogs _dialogs;
        static Timer _syncTimer;
        static DeviceHost _current;

        readonly List<string> _printed = new List<string>();
        readonly DeviceOptions _options;
        readonly Size _size;

        public static string DataDir => Xamarin.Essentials.FileSystem.AppDataDirectory;
        public Application App { get; private set; }

        /// <summary>Answers for the next alerts and action sheets: a button text, or "yes"/"no".</summary>
        public ConcurrentQueue<string> Answers => _dialogs.Answers;

        DeviceHost(DeviceOptions options)
        {
            _options = options;
            _size = options.Tablet ? new Size(1280, 800) : new Size(411, 823);
        }

        /// <summary>Starts the phone and the app on it and sends the app's start.</summary>
        public static DeviceHost Start(DeviceOptions options)
        {
            lock (Gate)
            {
                if (_ui == null)
                {
                    _ui = new UiThread { Unhandled = e => Print("UNHANDLED: " + e) };
                    _dialogs = _ui.Invoke(() => new Dialogs(_ui));
                    System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => Print("UNOBSERVED: " + e.Exception.InnerException);
                    _syncTimer = new Timer(_ => _ui.Post(() => _current?.Sync()), null, 100, 100);
                }
                _current?.Stop();
                var host = _current = new DeviceHost(options);
                while (_dialogs.Answers.TryDequeue(out _)) { }
                if (options.DataDir != null) Environment.SetEnvironmentVariable("BRARAFEN_DATA_DIR", Path.GetFullPath(options.DataDir));
                _ui.Invoke(() =>
                {
                    Xamarin.Forms.Device.PlatformServices = new PlatformServices(_ui, options);
                    Xamarin.Forms.Device.Info = new ScreenInfo(host._size);
                    Xamarin.Forms.Device.SetIdiom(options.Tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
                    Xamarin.Forms.Device.SetFlags(new List<string>());
                    DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, SystemResources>();
                    SetOnline(!options.Offline);
                    ConfigureServer(options.Server);
                    RegisterServices(options);
                    Application app = null;
                    CreateApp(ref app);
                    host.App = app;
                    app.SendStart();
                    host.Sync();
                });
                return host;
            }
        }

        static partial void ConfigureServer(string url);
        static partial void RegisterServices(DeviceOptions options);
        static partial void CreateApp(ref Application app);
        static partial void SetOnline(bool online);

        /// <summary>What the phone prints goes to the output and to Printed.</summary>
        public static void Print(string text)
        {
            var host = _current;
            if (host != null) lock (host._printed) host._printed.Add(text);
            (host?._options.Out ?? Console.Out).WriteLine(text);
        }

        public IReadOnlyList<string> Printed { get { lock (_printed) return _printed.ToList(); } }

        /// <summary>Waits until a printed line contains the text (e.g. "TOAST: Invalid Username").</summary>
        public bool WaitForPrinted(string text, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Printed.Any(l => l.Contains(text)))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Runs code on the UI thread and waits for it.</summary>
        public T Run<T>(Func<T> func) => _ui.Invoke(func);

        // MessagingCenter's Send/Unsubscribe with the app's own type as the sender type.
        void Messaging(string name, params object[] args) => typeof(MessagingCenter).GetMethods()
            .Single(m => m.Name == name && m.GetGenericArguments().Length == 2 && m.GetParameters().Length == args.Length)
            .MakeGenericMethod(App.GetType(), typeof(string)).Invoke(null, args);

        /// <summary>A push notification arrives: the app's "PushNotification" message with the text.</summary>
        public void Push(string message) => _ui.Invoke(() => { Print("PUSH: " + message); Messaging("Send", App, "PushNotification", message); });

        /// <summary>Switches the phone's connection (the connectivity stand-in raises its change on the UI thread).</summary>
        public void Online(bool online) => _ui.Invoke(() => { Print(online ? "ONLINE" : "OFFLINE"); SetOnline(online); });

        /// <summary>The phone's theme changes (the app reads it on start and resume).</summary>
        public void Theme(bool dark) => _ui.Invoke(() =>
        {
            _options.Dark = dark;
            App.TriggerThemeChanged(new AppThemeChangedEventArgs(dark ? OSAppTheme.Dark : OSAppTheme.Light));
        });

        /// <summary>The app goes to the background / comes back (OnSleep / OnResume).</summary>
        public void Sleep() => _ui.Invoke(() => App.SendSleep());
        public void Resume() => _ui.Invoke(() => App.SendResume());

        /// <summary>Leaves the app (a next Start in this process stands alone).</summary>
        public void Stop()
        {
            if (_current != this) return;
            // Cleared on the UI thread first, so a queued screen sync no longer sees this phone once its app is gone.
            _ui.Invoke(() =>
            {
                _current = null;
                if (App != null) Messaging("Unsubscribe", App, "PushNotification");
                Application.Current = null;
            });
        }
    }
}
