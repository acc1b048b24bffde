// Device stand-in (the Android head can't be built here): starts the phone (UI thread, platform services,
// dialogs, the app's platform services) and the app on it, and hands the screen driver to the start and to tests.
using System;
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
        public bool Tablet;
        public bool Dark;
        /// <summary>The phone's data folder (BRARAFEN_DATA_DIR); null: a folder under the temp folder.</summary>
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

        public static string DataDir => Environment.GetEnvironmentVariable("BRARAFEN_DATA_DIR");

        public Screen Screen { get; }
        public Application App { get; private set; }
        public UiThread Ui => _ui;

        /// <summary>Answers for the next alerts/action sheets/prompts: a button text, "yes"/"no", or a prompt's text.</summary>
        public System.Collections.Concurrent.ConcurrentQueue<string> Answers => _dialogs.Answers;

        DeviceHost(DeviceOptions options)
        {
            _options = options;
            Screen = new Screen(_ui, options.Tablet ? new Size(1280, 800) : new Size(411, 823));
        }

        /// <summary>Starts the phone and the app on it (createApp null: the real app), and sends the app's start.</summary>
        public static DeviceHost Start(DeviceOptions options, Func<Application> createApp = null)
        {
            lock (Gate)
            {
                if (_ui == null)
                {
                    _ui = new UiThread();
                    _ui.Unhandled = e => Print("UNHANDLED: " + e);
                    _dialogs = _ui.Invoke(() => new Dialogs(_ui));
                    System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => Print("UNOBSERVED: " + e.Exception.InnerException);
                    _syncTimer = new Timer(_ => _ui.Post(() => _current?.Screen.Sync()), null, 50, 50);
                }
                _current?.Stop();
                var host = new DeviceHost(options);
                _current = host;
                while (_dialogs.Answers.TryDequeue(out _)) { }
                Environment.SetEnvironmentVariable("BRARAFEN_DATA_DIR",
                    Directory.CreateDirectory(options.DataDir ?? Path.Combine(Path.GetTempPath(), "brarafen-device")).FullName);
                _ui.Invoke(() =>
                {
                    Xamarin.Forms.Device.PlatformServices = new PlatformServices(_ui, options);
                    Xamarin.Forms.Device.Info = new ScreenInfo(host.Screen.TopPageSize);
                    Xamarin.Forms.Device.SetIdiom(options.Tablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
                    Xamarin.Forms.Device.SetFlags(new List<string>());
                    DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, SystemResources>();
                    ConfigureServer(options.Server);
                    RegisterServices(options);
                    Application app = null;
                    if (createApp != null) app = createApp();
                    else CreateApp(ref app);
                    host.App = app ?? throw new InvalidOperationException("no app to start: build with the app (007) or pass one");
                    app.SendStart();
                    host.Screen.Sync();
                });
                return host;
            }
        }

        static partial void ConfigureServer(string url);
        static partial void RegisterServices(DeviceOptions options);
        static partial void CreateApp(ref Application app);
        static partial void SetOnline(bool online);

        /// <summary>Everything the phone prints goes here: the output writer and the list tests read.</summary>
        public static void Print(string text)
        {
            var host = _current;
            if (host == null) { Console.WriteLine(text); return; }
            lock (host._printed) host._printed.Add(text);
            (host._options.Out ?? Console.Out).WriteLine(text);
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

        public string Show() => Screen.Show();
        public void Tap(string target) => Screen.Tap(target);
        public void Type(string target, string text, bool enter = false) => Screen.Type(target, text, enter);
        public void Enter(string target) => Screen.Enter(target);
        public void Pick(string target, string item) => Screen.Pick(target, item);
        public void Back() => Screen.Back();
        public bool WaitFor(string target, int timeoutMs = 10000) => Screen.WaitFor(target, timeoutMs);

        /// <summary>Runs code on the UI thread and waits for it.</summary>
        public T Run<T>(Func<T> func) => _ui.Invoke(func);

        /// <summary>A push notification arrives: the app's "PushNotification" message with the text.</summary>
        public void Push(string message) => _ui.Invoke(() =>
        {
            Print("PUSH: " + message);
            typeof(MessagingCenter).GetMethods().Single(m => m.Name == "Send" && m.GetGenericArguments().Length == 2)
                .MakeGenericMethod(App.GetType(), typeof(string)).Invoke(null, new object[] { App, "PushNotification", message });
        });

        /// <summary>Switches the phone's connection (the connectivity stand-in raises its change event on the UI thread).</summary>
        public void Online(bool online) => _ui.Invoke(() => { Print(online ? "ONLINE" : "OFFLINE"); SetOnline(online); });

        /// <summary>The phone's theme changes (read by the app on its next resume).</summary>
        public void Theme(bool dark) => _ui.Invoke(() =>
        {
            _options.Dark = dark;
            App.TriggerThemeChanged(new AppThemeChangedEventArgs(dark ? OSAppTheme.Dark : OSAppTheme.Light));
        });

        /// <summary>The app goes to the background / comes back (OnSleep / OnResume).</summary>
        public void Sleep() => _ui.Invoke(() => App.SendSleep());
        public void Resume() => _ui.Invoke(() => App.SendResume());

        /// <summary>Leaves the app: its messages are unsubscribed so a next start in this process stands alone.</summary>
        public void Stop()
        {
            if (_current != this) return;
            _ui.Invoke(() =>
            {
                if (App != null)
                    typeof(MessagingCenter).GetMethods().Single(m => m.Name == "Unsubscribe" && m.GetGenericArguments().Length == 2)
                        .MakeGenericMethod(App.GetType(), typeof(string)).Invoke(null, new object[] { App, "PushNotification" });
                Application.Current = null;
            });
            _current = null;
        }
    }
}
