using System;
using System.IO;
using System.Linq;
using Phone;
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
        public BackEnd Server { get; } = BackEnd.Start(0);

        /// <summary>A crew member with cancel/delay rights who sees only his own flights.</summary>
        public User Pilot => Server.Store.Accounts.Users.First(u => u.CancelDelay && !u.AllFlights);

        /// <summary>A crew member without cancel/delay rights.</summary>
        public User FirstOfficer => Server.Store.Accounts.Users.First(u => !u.CancelDelay && !u.AllFlights && u.User != "AAADEMO");

        public static string NewDataDir() => Directory.CreateTempSubdirectory("brarafen-job").FullName;

        public DeviceHost Start(bool tablet = false, string dataDir = null, bool offline = false) =>
            DeviceHost.Start(new DeviceOptions
            {
                Server = Server.BaseUrl,
                DataDir = dataDir ?? NewDataDir(),
                Tablet = tablet,
                Offline = offline,
                Out = TextWriter.Null,
            });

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

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class JobCollection : ICollectionFixture<JobFixture>
    {
        public const string Name = "Jobs";
    }
}
