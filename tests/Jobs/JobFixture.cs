using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.Keys;
using Phone;
using Plugin.Connectivity;
using Server;
using Xunit;

namespace BraraFen.Tests.Jobs
{
    /// <summary>
    /// The jobs as a user starts them: the server stand-in on a free loopback port and the app on
    /// the device stand-in, driven through its screen driver. One server for the collection; each
    /// start gets its own data folder unless a test passes one (a "next start" of the same phone).
    /// </summary>
    public sealed class JobFixture : IDisposable
    {
        readonly string _dataDir = Environment.GetEnvironmentVariable("BRARAFEN_DATA_DIR");
        DeviceHost _phone;

        public BackEnd Server { get; } = BackEnd.Start(0);

        /// <summary>A crew member with cancel/delay rights who sees only his own flights.</summary>
        public User Pilot => Server.Store.Accounts.Users.First(u => u.CancelDelay && !u.AllFlights);

        /// <summary>A crew member without cancel/delay rights.</summary>
        public User FirstOfficer => Server.Store.Accounts.Users.First(u => !u.CancelDelay && !u.AllFlights && u.User != "AAADEMO");

        public static string NewDataDir() => Directory.CreateTempSubdirectory("brarafen-job").FullName;

        public DeviceHost Start(bool tablet = false, string dataDir = null, bool offline = false, BackEnd server = null)
        {
            // What the last phone's app still has under way (a list update and its toast) would
            // land on the new phone, so it is let finish first.
            if (_phone != null && Xamarin.Forms.Application.Current == _phone.App) Until(() => !_phone.Show().Contains("\"busy\""));
            return _phone = DeviceHost.Start(new DeviceOptions
            {
                Server = (server ?? Server).BaseUrl,
                DataDir = dataDir ?? NewDataDir(),
                Tablet = tablet,
                Offline = offline,
                Out = TextWriter.Null,
            });
        }

        /// <summary>Starts the phone and logs in through the login page; returns on the flight list.</summary>
        public DeviceHost LogIn(User user = null, bool tablet = false, string dataDir = null, bool quickLogin = false)
        {
            user ??= Pilot;
            var phone = Start(tablet, dataDir);
            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
            phone.Type("txtUsername", user.User);
            phone.Type("txtPassword", user.Password);
            if (!quickLogin) phone.Tap("switchQuickLogin");
            phone.Tap("btnLogin");
            Assert.True(phone.WaitFor("listViewFlights", 20000), phone.Show());
            return phone;
        }

        /// <summary>
        /// The services without the phone, as the container wires them, after the start's endpoint
        /// resolution against the server (online; URLs as the device start sets them).
        /// </summary>
        public async Task<ApiServices> StartApiAsync()
        {
            _phone?.Stop();
            CrossConnectivity.Current.IsConnected = true;
            ServiceConstants.SoapUrl = Server.ResolverUrl;
            ServiceConstants.TestBaseUrl = Server.TestApiUrl;
            ServiceConstants.FilingServiceUrl = Server.FilingUrl;
            var api = new ApiServices(new UrlSelectorService(new ApiManager()), null);
            await api.Intialize();
            return api;
        }

        public static bool Until(Func<bool> done, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!done())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>What the platform stand-ins (share, mail, launcher) print to the console while the action runs.</summary>
        public static string ConsoleOf(Action action, string expected)
        {
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                action();
                Until(() => output.ToString().Contains(expected));
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        public void Dispose()
        {
            _phone?.Stop();
            CrossConnectivity.Current.IsConnected = true;
            Environment.SetEnvironmentVariable("BRARAFEN_DATA_DIR", _dataDir);
            Server.Dispose();
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class JobCollection : ICollectionFixture<JobFixture>
    {
        public const string Name = "Jobs";
    }
}
