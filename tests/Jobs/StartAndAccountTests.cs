/*
 * End-to-end tests that drive the app on a simulated phone through the shared JobFixture. Each
 * test starts a phone or logs one in, taps and types into controls found by name or text, then
 * waits on the screen tree, on printed console lines or on stored settings. Until and ConsoleOf
 * come from the static import of JobFixture. The private helpers at the end read settings on the
 * app's thread and match row text exactly. Tests share the fixture's users, so a test that changes
 * shared state (a user's password, the test-mode flag, an environment variable) puts it back in a
 * finally block.
 */
using System;
using System.Linq;
using BraraFen.Standard;
using BraraFen.Standard.ViewModels;
using BraraFenForms.Helper;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Services;
using Phone;
using Xamarin.Forms;
using Xunit;
using static BraraFen.Tests.Jobs.JobFixture;

namespace BraraFen.Tests.Jobs
{
    /// <summary>
    /// The collection attribute gives these tests the same JobFixture as the other classes in
    /// JobCollection.Name, and xUnit does not run tests of one collection in parallel.
    /// </summary>
    [Collection(JobCollection.Name)]
    public class StartAndAccountTests
    {
        readonly JobFixture _jobs;

        public StartAndAccountTests(JobFixture jobs) => _jobs = jobs;

        [Fact]
        public void Start_ResolvesTheEndpointAndShowsTheLoginPage()
        {
            // A back end of its own: the app learns its API address only from this resolver's answer.
            using var own = Server.BackEnd.Start(0);
            // The phone is pointed at this fresh back end instead of the fixture's default one, so
            // the login below can only succeed through it.
            var phone = _jobs.Start(server: own);
            // Show() is the assertion message, so a failed wait reports what the screen held.
            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
            // A failed endpoint resolution shows an error toast.
            Assert.DoesNotContain(phone.Printed, line => line.StartsWith("TOAST"));
            phone.Type("txtUsername", _jobs.Pilot.User);
            phone.Type("txtPassword", _jobs.Pilot.Password);
            phone.Tap("btnLogin");
            // The longer 20000 ms wait covers the login round trip and the first list load.
            Assert.True(phone.WaitFor("listViewFlights", 20000), phone.Show());
            // The session key the app stored must name a user in this back end's own store, which
            // proves the login went to the resolved address.
            Assert.NotNull(own.Store.SessionUser(Setting<string>(phone, CommonConstants.CurrentSessionKey)));
            // The list load (airport names last) ends before this back end goes; calls to it once gone would retry for 45 s.
            Assert.True(Until(() => !phone.Show().Contains("\"busy\""), 20000), phone.Show());
            // Stop runs before the using declaration disposes `own` at the end of the method, so
            // the phone goes first.
            phone.Stop();
        }

        [Fact]
        public void LogIn_ShowsTheUsersOwnFlights()
        {
            var phone = _jobs.LogIn(_jobs.FirstOfficer);
            // The first officer sees flight 508 but not 407, which is absent from this user's
            // list.
            Assert.True(WaitForText(phone, "508"), phone.Show());
            Assert.Null(FindText(phone, "407"));
            Assert.DoesNotContain(phone.Printed, line => line.StartsWith("UNHANDLED") || line.StartsWith("TOAST"));
        }

        [Fact]
        public void LogIn_EmptyFieldWrongPasswordOrNoConnection_StaysOnTheLoginPageWithItsToast()
        {
            // Each tap below adds one more correct input, so each toast checks the next rule in
            // turn: missing user name, missing password, wrong password, then the right password
            // with no connection.
            var phone = _jobs.Start();
            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
            phone.Tap("btnLogin");
            Assert.True(phone.WaitForPrinted("TOAST: Please enter the user name"));
            phone.Type("txtUsername", _jobs.Pilot.User);
            phone.Tap("btnLogin");
            Assert.True(phone.WaitForPrinted("TOAST: Please enter the password"));
            phone.Type("txtPassword", "Wrong-1");
            phone.Tap("btnLogin");
            Assert.True(phone.WaitForPrinted("TOAST: Invalid Username or Password"));
            phone.Online(false);
            phone.Type("txtPassword", _jobs.Pilot.Password);
            phone.Tap("btnLogin");
            Assert.True(phone.WaitForPrinted("TOAST: No internet connection"));
            // After every failure the login button is still present, so the app never left the
            // login page.
            Assert.NotNull(phone.Find("btnLogin"));
            // None of the failed attempts stored a password.
            Assert.Null(Setting<string>(phone, CommonConstants.PasswordKey));
        }

        [Fact]
        public void DemoLogin_LogsInAsTheDemoUser()
        {
            var phone = _jobs.Start();
            Assert.True(phone.WaitFor("btnDemo"), phone.Show());
            phone.Tap("btnDemo");
            Assert.True(phone.WaitFor("listViewFlights", 20000), phone.Show());
            // The demo account's list holds 204 and not the pilot's 101.
            Assert.True(WaitForText(phone, "204"), phone.Show());
            Assert.Null(FindText(phone, "101"));
        }

        [Fact]
        public void QuickLogin_NextStartLogsInByItself_OnlineThroughTheServer_OfflineWithTheStoredFlights()
        {
            // A fresh data folder keeps the stored settings of this test apart from the others and
            // carries them across the starts below.
            var dataDir = JobFixture.NewDataDir();
            // This first phone logs in with quick login on, which stores the credentials the next
            // starts use.
            _jobs.LogIn(dataDir: dataDir, quickLogin: true);

            // The main page comes only from a successful login at the server.
            var phone = _jobs.Start(dataDir: dataDir);
            Assert.True(phone.WaitFor("listViewFlights", 20000), phone.Show());
            Assert.True(WaitForText(phone, "101"), phone.Show());

            // An offline start can only fill the list from stored flights, and frmOffline marks
            // the offline view.
            phone = _jobs.Start(dataDir: dataDir, offline: true);
            Assert.True(phone.WaitFor("listViewFlights"), phone.Show());
            Assert.True(WaitForText(phone, "101"), phone.Show());
            Assert.NotNull(phone.Find("frmOffline"));
        }

        [Fact]
        public void QuickLogin_OffOrStoredPasswordRejected_NextStartShowsLogin_AndARejectedPasswordIsCleared()
        {
            var user = _jobs.FirstOfficer;
            var dataDir = JobFixture.NewDataDir();
            // A quick login is stored with the user's current password, and then the fixture's
            // password is changed so the stored one is rejected on the next start.
            _jobs.LogIn(user, dataDir: dataDir, quickLogin: true);
            var password = user.Password;
            user.Password = "Changed-2";
            // The fixture user is shared by other tests, so the finally block restores the
            // original password.
            try
            {
                var phone = _jobs.Start(dataDir: dataDir);
                Assert.True(phone.WaitFor("txtUsername"), phone.Show());
                // The rejected password is removed and quick login is turned off, and the login
                // page's password field stays empty.
                Assert.Null(Setting<string>(phone, CommonConstants.PasswordKey));
                Assert.False(Setting<bool>(phone, CommonConstants.QuickLoginKey));
                Assert.True(string.IsNullOrEmpty(phone.Run(() => ((Entry)phone.Find("txtPassword")).Text)));
            }
            finally
            {
                user.Password = password;
            }

            // With quick login off the next start also shows the login page, but the password is
            // kept in the settings.
            dataDir = JobFixture.NewDataDir();
            _jobs.LogIn(user, dataDir: dataDir, quickLogin: false);
            var next = _jobs.Start(dataDir: dataDir);
            Assert.True(next.WaitFor("txtUsername"), next.Show());
            Assert.Equal(password, Setting<string>(next, CommonConstants.PasswordKey));
        }

        [Fact]
        public void LogOut_FromLoginDetails_ClearsPasswordAndQuickLoginAndShowsTheLoginPage()
        {
            var dataDir = JobFixture.NewDataDir();
            var phone = _jobs.LogIn(dataDir: dataDir, quickLogin: true);
            OpenMenu(phone, "Login details");
            Assert.True(phone.WaitFor("btnLogout"), phone.Show());
            // Logging out from the Login details page must clear both the stored password and the
            // quick-login flag.
            phone.Tap("btnLogout");

            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
            Assert.Null(phone.Find("btnLogout"));
            // The new login page shows what is stored: no password.
            Assert.True(string.IsNullOrEmpty(phone.Run(() => ((Entry)phone.Find("txtPassword")).Text)));
            Assert.Null(Setting<string>(phone, CommonConstants.PasswordKey));
            Assert.False(Setting<bool>(phone, CommonConstants.QuickLoginKey));

            // A restart on the same data folder shows the login page instead of logging in,
            // because quick login was cleared.
            phone = _jobs.Start(dataDir: dataDir);
            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
        }

        [Fact]
        public void TestMode_TapsOnTheNavBarLabel_SwitchToTheTestApiAndReturnToLogin_AndBack()
        {
            var phone = _jobs.LogIn();
            try
            {
                // Five taps on the label switch the mode; the filing tests show that four do not.
                for (var i = 0; i < 5; i++) phone.Tap("lblTestMode");
                Assert.True(phone.WaitFor("txtUsername"), phone.Show());
                Assert.True(phone.Run(() => UrlSelectorService.IsTestMode));

                // The stored credentials fill the login page; the login goes to the test API.
                phone.Tap("btnLogin");
                Assert.True(phone.WaitFor("listViewFlights", 20000), phone.Show());
                // After a login in test mode, the nav bar label reads "Test Mode".
                Assert.Equal("Test Mode", DeviceHost.TextOf(phone.Find("lblTestMode")));

                for (var i = 0; i < 5; i++) phone.Tap("lblTestMode");
                Assert.True(phone.WaitFor("txtUsername"), phone.Show());
                Assert.False(phone.Run(() => UrlSelectorService.IsTestMode));
                // After switching back, going back returns to a page whose label text is empty.
                phone.Back();
                Assert.Equal(string.Empty, DeviceHost.TextOf(phone.Find("lblTestMode")));
            }
            finally
            {
                // IsTestMode is static, so it is reset here to keep test mode from leaking into
                // other tests even when an assertion fails.
                UrlSelectorService.IsTestMode = false;
            }
        }

        [Fact]
        public void SideMenu_AboutHelpShareLoginDetailsFeedbackAndSettings()
        {
            var phone = _jobs.LogIn();

            OpenMenu(phone, "About");
            Assert.True(phone.WaitFor("webView"), phone.Show());
            var about = phone.Run(() => DeviceHost.TextOf(phone.Find("webView")));
            Assert.Contains("Version: 1.0.0 (1) Copyright(c) " + DateTime.Now.Year, about);
            // "Version" may appear only once in the About text.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(about, "Version"));
            phone.Back();

            OpenMenu(phone, "Help");
            Assert.True(phone.WaitFor("Logging in"), phone.Show());
            phone.Back();

            // Share app and Feedback open no page, so the test checks the console lines they
            // print; the feedback mail must carry the user's name.
            Assert.Contains("[Share] ", ConsoleOf(() => OpenMenu(phone, "Share app"), "[Share]"));
            Assert.Contains("User: " + _jobs.Pilot.User, ConsoleOf(() => OpenMenu(phone, "Feedback"), "[Email]"));

            OpenMenu(phone, "Settings");
            Assert.True(phone.WaitFor("IsIcaoFullNameToggle"), phone.Show());
            phone.Back();

            OpenMenu(phone, "Login details");
            Assert.True(phone.WaitFor("btnLogout"), phone.Show());
            Assert.DoesNotContain(phone.Printed, line => line.StartsWith("UNHANDLED"));
        }

        [Fact]
        public void SideMenu_TabletTailLogButtonOpensTailLog()
        {
            var phone = _jobs.LogIn(tablet: true);
            // The launch URL carries the selected flight's ID, so the test waits until a flight
            // has been selected.
            Assert.True(Until(() => FlightListViewModel.LastItemSelected != null), phone.Show());
            // The variable's earlier value is saved and restored in the finally block; setting it
            // to "taillog" is what makes the TailLog app count as installed.
            var schemes = Environment.GetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES");
            Environment.SetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES", "taillog");
            try
            {
                // The selected flight and the user go to the TailLog app itself, not to its store page.
                Assert.Matches($"\\[Launcher\\] open taillog://downloadplan/\\?.*&flightId={FlightListViewModel.LastItemSelected.ID}&username={_jobs.Pilot.User}\\s",
                    ConsoleOf(() => phone.Tap("TailLog"), "[Launcher]"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES", schemes);
            }
        }

        [Fact]
        public void Settings_IcaoSwitchShowsFullFlightIds_AndConnectedAppSwitchesAreKept()
        {
            var phone = _jobs.LogIn();
            Assert.True(WaitForText(phone, "101"), phone.Show());
            OpenMenu(phone, "Settings");
            // The test taps the toggle only after it is enabled, so the taps do not land before
            // the page is ready.
            Assert.True(Until(() => (phone.Find("IsIcaoFullNameToggle") as VisualElement)?.IsEnabled == true), phone.Show());
            phone.Tap("IsIcaoFullNameToggle");
            phone.Tap("TailLogToggle");
            phone.Back();
            // With the switch on, flight 101 is listed as BRA101.
            Assert.True(WaitForText(phone, "BRA101"), phone.Show());

            OpenMenu(phone, "Settings");
            // Reopening Settings shows both changed switches still on, while the Garmin switch,
            // which was not touched, stays off.
            Assert.True(Until(() => DeviceHost.TextOf(phone.Find("TailLogToggle")) == "on"), phone.Show());
            Assert.Equal("on", DeviceHost.TextOf(phone.Find("IsIcaoFullNameToggle")));
            Assert.Equal("off", DeviceHost.TextOf(phone.Find("GarminToggle")));
        }

        [Fact]
        public void Theme_StartAndResumeReadTheOsTheme()
        {
            var phone = _jobs.Start();
            // A fresh start reads the light OS theme.
            Assert.Equal("Light", phone.Run(() => ThemeHelper.SystemTheme));
            // The OS is set to dark, and only the sleep and resume that follow make the app read
            // it again.
            phone.Theme(true);
            phone.Sleep();
            phone.Resume();
            Assert.Equal("Dark", phone.Run(() => ThemeHelper.SystemTheme));
        }

        [Fact]
        public void PushNotification_ShowsAsAToast()
        {
            var phone = _jobs.Start();
            // A pushed message appears as a toast with exactly its text.
            phone.Push("Gate changed to B12");
            Assert.True(phone.WaitForPrinted("TOAST: Gate changed to B12"));
        }

        /// <summary>
        /// Opens the side menu and waits for the item before tapping it, so the tap does not miss
        /// while the menu is still opening.
        /// </summary>
        static void OpenMenu(DeviceHost phone, string item)
        {
            phone.Tap("Menu");
            Assert.True(phone.WaitFor(item), phone.Show());
            phone.Tap(item);
        }

        /// <summary>
        /// Reads a stored setting on the app's own thread, giving the type's default when the key
        /// is missing.
        /// </summary>
        static T Setting<T>(DeviceHost phone, string key) => phone.Run(() => AppSetting.Instance.GetValueOrDefault<T>(key, default));

        // A row's text exactly (Find also takes a text that only contains the target).
        static VisualElement FindText(DeviceHost phone, string text) =>
            phone.Find(text) is VisualElement e && DeviceHost.TextOf(e)?.Trim() == text ? e : null;

        /// <summary>
        /// Waits, with Until's default timeout, for a row whose whole trimmed text equals the given
        /// text.
        /// </summary>
        static bool WaitForText(DeviceHost phone, string text) => Until(() => FindText(phone, text) != null);
    }
}
