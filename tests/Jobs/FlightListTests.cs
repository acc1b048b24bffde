using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BraraFen.Standard;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.ViewModels;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using Phone;
using Xamarin.Forms;
using Xunit;
using static BraraFen.Tests.Jobs.JobFixture;

namespace BraraFen.Tests.Jobs
{
    /// <summary>Jobs 7–12: the flight list on phone and tablet, refresh, offline, filter and sort, tabs.</summary>
    [Collection(JobCollection.Name)]
    public class FlightListTests
    {
        readonly JobFixture _jobs;

        public FlightListTests(JobFixture jobs) => _jobs = jobs;

        // The flight id column of each row as shown, top to bottom (ids of the pilot's flights are three digits).
        static List<string> Ids(DeviceHost phone) =>
            Regex.Matches(phone.Show(), "Label: \"(\\d{3})\"").Select(m => m.Groups[1].Value).ToList();

        static bool Busy(DeviceHost phone) => phone.Show().Contains("\"busy\"");

        // Waits for the list to settle after a load: rows present and no busy indicator.
        static void Loaded(DeviceHost phone) =>
            Assert.True(Until(() => phone.Find("lblStd") != null && !Busy(phone), 20000), phone.Show());

        static Picker Picker(DeviceHost phone, string name) => (Picker)phone.Find(name);

        // The filter page loads the stored settings in the background; the pickers show them when done.
        static void FilterLoaded(DeviceHost phone) =>
            Assert.True(Until(() => phone.Run(() => phone.Find("_stdStart") is Picker p && p.SelectedIndex >= 0)), phone.Show());

        [Fact]
        public void FlightList_Phone_ShowsTheUsersFlightsWithFilingMarksAndStoresThem()
        {
            var ops = _jobs.Server.Store.Accounts.Users.First(u => u.AllFlights);
            var phone = _jobs.LogIn(ops);
            Loaded(phone);
            var shown = phone.Show();
            // Flight ids without the carrier prefix, route, STD; 104 is recalculated (R, CTOT), 105 delayed by
            // the filing service (DLA); the list is sorted by STD.
            Assert.Contains("Label: \"101\"", shown);
            Assert.Contains("Label: \"EKCH-EGLL\"", shown);
            Assert.Contains("Label lblStd1: \"0705\"", shown);
            Assert.Contains("Label: \"R\"", shown);
            Assert.Contains("Label: \"1705\"", shown);
            Assert.Contains("Label: \"DLA\"", shown);
            Assert.True(shown.IndexOf("\"101\"") < shown.IndexOf("\"305\"") && shown.IndexOf("\"305\"") < shown.IndexOf("\"508\""), shown);
            // Full airport names were fetched and stored for the airports of the list.
            var airports = StartUp._containerAutoFac.Resolve<IAirportRepository>();
            Assert.Equal(_jobs.Server.Store.Airport("EDDF").Name, airports.GetAirportDb("EDDF").GetAwaiter().GetResult()?.Name);
            // Stored for offline use: the repository holds every flight, with the filing marks.
            var stored = StartUp._containerAutoFac.Resolve<IFlightListItemRepository>().GetFlights().GetAwaiter().GetResult();
            Assert.Equal(8, stored.Count);
            Assert.True(stored.Single(f => f.ID == 105).IsDelayed);
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED") || l.StartsWith("TOAST"));
        }

        [Fact]
        public void FlightList_Tablet_SelectsAFlightAndShowsItInTheDetailsPanel()
        {
            var tablet = _jobs.LogIn(tablet: true);
            Loaded(tablet);
            var details = (FlightDetailsViewModel)tablet.Run(() => tablet.Find("panelFlightDetails").BindingContext);
            // The last selected flight (else the first) is selected by itself and its details load in the side panel.
            var ids = _jobs.Server.Store.FlightsOf(_jobs.Pilot).Select(f => f.Id).ToList();
            Assert.True(Until(() => details.FlightId != 0 && details.FlightId == FlightListViewModel.LastItemSelected?.ID), "details of " + details.FlightId);
            Assert.Contains(details.FlightId, ids);
            Assert.NotNull(tablet.Find("mapContainer"));
            var (route, id) = details.FlightId == 105 ? ("EKCH-LEMD", 107) : ("EKCH-ENGM", 105);
            tablet.Tap(route);
            Assert.True(Until(() => details.FlightId == id), "details of " + details.FlightId);
            Assert.True(FlightListViewModel.LastItemSelected.IsSelected);
            Assert.DoesNotContain(tablet.Printed, l => l.StartsWith("UNHANDLED"));
        }

        [Fact]
        public void Refresh_FetchesWhatChangedSinceTheLastRetrieval_AndTheBusyIndicatorClears()
        {
            var phone = _jobs.LogIn();
            Loaded(phone);
            var changed = _jobs.Server.Store.Flights.Single(f => f.Id == 101);
            var untouched = _jobs.Server.Store.Flights.Single(f => f.Id == 102);
            var (changedDest, changedEdit, untouchedDest) = (changed.Dest, changed.LastEdit, untouched.Dest);
            try
            {
                // Both change on the server, but only 101 is marked as edited after the list was retrieved.
                changed.Dest = "EHAM";
                changed.LastEdit = DateTime.UtcNow.AddMinutes(5);
                untouched.Dest = "EDDF";
                phone.Tap("imgRefresh");
                Assert.True(Until(() => phone.Find("EKCH-EHAM") != null && !Busy(phone)), phone.Show());
                Assert.NotNull(phone.Find("EGLL-EKCH"));
                Assert.Null(phone.Find("EGLL-EDDF"));

                // Pull to refresh, as the platform sends it.
                changed.Dest = "LFPG";
                changed.LastEdit = DateTime.UtcNow.AddMinutes(10);
                var list = (ListView)phone.Find("listViewFlights");
                phone.Pull("listViewFlights");
                Assert.True(Until(() => phone.Find("EKCH-LFPG") != null && !Busy(phone) && !phone.Run(() => list.IsRefreshing)), phone.Show());
            }
            finally
            {
                (changed.Dest, changed.LastEdit, untouched.Dest) = (changedDest, changedEdit, untouchedDest);
            }
        }

        [Fact]
        public void Refresh_RefusedByTheServer_SaysSoAndKeepsTheRetrievalTime()
        {
            var phone = _jobs.LogIn();
            Loaded(phone);
            DateTime Retrieved() => phone.Run(() => AppSetting.Instance.GetValueOrDefault(CommonConstants.FlightListRetrievedKey, DateTime.MinValue));
            var retrieved = Retrieved();
            // A session the server does not know: it answers the list with Succeed false.
            phone.Run(() => { AppSetting.Instance.AddOrUpdateValue(CommonConstants.CurrentSessionKey, "UNKNOWN"); return 0; });
            phone.Tap("imgRefresh");
            Assert.True(phone.WaitForPrinted("TOAST: Can't retrieve Flight List"), phone.Show());
            Assert.Equal(retrieved, Retrieved());
        }

        [Fact]
        public void Offline_ShowsTheStoredFlightsAndTheBanner_UntilOnline()
        {
            var dataDir = JobFixture.NewDataDir();
            var phone = _jobs.LogIn(dataDir: dataDir, quickLogin: true);
            Loaded(phone);
            var online = Ids(phone);
            Assert.Null(phone.Find("You're offline"));

            phone = _jobs.Start(dataDir: dataDir, offline: true);
            Loaded(phone);
            Assert.Equal(online, Ids(phone));
            Assert.NotNull(phone.Find("You're offline"));
            phone.Online(true);
            Assert.True(Until(() => phone.Find("You're offline") == null), phone.Show());
        }

        [Fact]
        public void FilterAndSort_Phone_KeptForTheUser_BannerClearsIt()
        {
            var dataDir = JobFixture.NewDataDir();
            var phone = _jobs.LogIn(dataDir: dataDir, quickLogin: true);
            Loaded(phone);
            var all = Ids(phone);
            Assert.Null(phone.Find("panelFilterActive"));

            phone.Tap("imgFilter");
            FilterLoaded(phone);
            Assert.Equal("All", phone.Run(() => Picker(phone, "_stdStart").SelectedItem));
            phone.Type("_txtTailFilterAndroid", "OY-KBD, OY-KBE");
            phone.Pick("_sortField", "Flight number");
            phone.Pick("_sortType", "Descending");
            phone.Tap("btnDone");
            Assert.True(Until(() => phone.Find("panelFilterActive") != null && !Busy(phone) && Ids(phone).Count == 3), phone.Show());
            Assert.Equal(new[] { "407", "306", "305" }, Ids(phone));

            // Kept: the next start shows the same filtered list and the filter page the same settings.
            phone = _jobs.Start(dataDir: dataDir);
            Assert.True(Until(() => Ids(phone).SequenceEqual(new[] { "407", "306", "305" }) && phone.Find("panelFilterActive") != null, 20000), phone.Show());
            phone.Tap("imgFilter");
            FilterLoaded(phone);
            Assert.Equal("OY-KBD, OY-KBE", phone.Run(() => DeviceHost.TextOf(phone.Find("_txtTailFilterAndroid"))));
            Assert.Equal("Descending", phone.Run(() => Picker(phone, "_sortType").SelectedItem));
            phone.Back();

            // Closing the page applies the filter again; the banner clears it once the list is idle.
            var vm = (FlightListViewModel)phone.Run(() => phone.Find("panelFlightList").BindingContext);
            Thread.Sleep(500);
            Assert.True(Until(() => phone.Find("LabelFilterActive") != null && !vm.IsBusyUpdateList), phone.Show());
            phone.Tap("LabelFilterActive");
            Assert.True(Until(() => phone.Find("panelFilterActive") == null && Ids(phone).Count == all.Count), phone.Show());
            Assert.Equal(all, Ids(phone));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED"));
        }

        [Fact]
        public void Filter_IsKeptPerUser()
        {
            var dataDir = JobFixture.NewDataDir();
            var phone = _jobs.LogIn(dataDir: dataDir);
            Loaded(phone);
            phone.Tap("imgFilter");
            FilterLoaded(phone);
            phone.Type("_txtTailFilterAndroid", "OY-KBE", enter: true);
            Assert.True(Until(() => phone.Find("panelFilterActive") != null && Ids(phone).SequenceEqual(new[] { "407" })), phone.Show());

            // Another user on the same phone has no filter and none of the last one's cached files;
            // the first one finds his filter again.
            var cached = Path.Combine(dataDir, "cache", "briefing.tmp");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cached, "OY-KBE");
            phone = _jobs.LogIn(_jobs.FirstOfficer, dataDir: dataDir);
            Loaded(phone);
            Assert.False(File.Exists(cached));
            Assert.Null(phone.Find("panelFilterActive"));
            Assert.Equal(_jobs.Server.Store.FlightsOf(_jobs.FirstOfficer).Count(), Ids(phone).Count);
            phone = _jobs.LogIn(dataDir: dataDir);
            Assert.True(Until(() => phone.Find("panelFilterActive") != null && Ids(phone).SequenceEqual(new[] { "407" }), 20000), phone.Show());
        }

        [Fact]
        public void FilterAndSort_Tablet_StdWindowAndSortFieldLabelsMeanWhatTheyShow_ClearButtonResets()
        {
            var tablet = _jobs.LogIn(tablet: true);
            Loaded(tablet);
            tablet.Tap("filter");
            FilterLoaded(tablet);
            // Each window label picks the window it names (codes and labels agree).
            tablet.Pick("_stdStart", "Next 48 hours");
            tablet.Pick("_sortField", "Tail");
            tablet.Tap("btnDone");
            var now = DateTime.UtcNow;
            var expected = _jobs.Server.Store.FlightsOf(_jobs.Pilot)
                .Where(f => f.StdUtc >= now && f.StdUtc <= now.AddHours(48)).OrderBy(f => f.Tail).ThenBy(f => f.StdUtc)
                .Select(f => f.LogId.Substring(3, 3)).ToList();
            Assert.True(Until(() => tablet.Find("panelFilterActive") != null && !Busy(tablet) && Ids(tablet).SequenceEqual(expected)),
                string.Join(",", expected) + "\n" + tablet.Show());

            // The page's clear button resets the fields and the stored filter (window All, sort STD ascending).
            tablet.Tap("filter");
            FilterLoaded(tablet);
            tablet.Tap("btnClearFilter");
            Assert.Equal(new object[] { "All", "STD", "Ascending" },
                tablet.Run(() => new[] { "_stdStart", "_sortField", "_sortType" }.Select(p => Picker(tablet, p).SelectedItem).ToArray()));
            tablet.Tap("btnDone");
            var all = _jobs.Server.Store.FlightsOf(_jobs.Pilot).Select(f => f.LogId.Substring(3, 3)).ToList();
            Assert.True(Until(() => tablet.Find("panelFilterActive") == null && !Busy(tablet) && Ids(tablet).SequenceEqual(all)), tablet.Show());
        }

        [Fact]
        public void Tabs_BottomMenuAndTabletBar_SwitchTheDetailPage_MenuOpensTheSideMenu()
        {
            var phone = _jobs.LogIn();
            foreach (var (tab, page) in new[] { ("Airport", "AirportsPage"), ("Route", "RoutesPage"), ("FlightWatch", "FlightWatchPage"), ("Flight List", "FlightListPage") })
            {
                phone.Tap(tab);
                Assert.True(Until(() => phone.Show().Contains("(" + page + ")")), tab + "\n" + phone.Show());
            }
            phone.Tap("Menu");
            Assert.True(Until(() => phone.Show().Contains("(MasterPage) [side menu]")), phone.Show());

            // Tabs are tapped once the list has loaded: a new list page finds the shared list still busy and loads nothing.
            var tablet = _jobs.LogIn(tablet: true);
            Loaded(tablet);
            foreach (var (tab, page) in new[] { ("Route", "RoutesPage"), ("FlightWatch", "FlightWatchPage"), ("Flight List", "TabletMainPage") })
            {
                tablet.Tap(tab);
                Assert.True(Until(() => tablet.Show().Contains("(" + page + ")")), tab + "\n" + tablet.Show());
            }
            // Once loaded, the new page selects a flight by itself, which closes the side menu: the tap waits for that.
            Loaded(tablet);
            var details = (FlightDetailsViewModel)tablet.Run(() => tablet.Find("panelFlightDetails").BindingContext);
            Assert.True(Until(() => details.FlightId != 0), tablet.Show());
            tablet.Tap("menuCell");
            Assert.True(Until(() => tablet.Show().Contains("(MasterPage) [side menu]")), tablet.Show());
            Assert.DoesNotContain(phone.Printed.Concat(tablet.Printed), l => l.StartsWith("UNHANDLED"));
        }

        /// <summary>The real filter settings, but the next load fails once (the stored filter can't be read).</summary>
        sealed class FailingOnce : IFilterSettings
        {
            readonly IFilterSettings _real;
            int _failures = 1;
            public FailingOnce(IFilterSettings real) => _real = real;
            public Task LoadFilterFromDb() => Interlocked.Decrement(ref _failures) >= 0 ? throw new InvalidOperationException("store unreadable") : _real.LoadFilterFromDb();
            public bool IsFilterNotEmpty() => _real.IsFilterNotEmpty();
            public Task<List<string>> LoadAndParseTextFiler(SettingType type, string currentUserName) => _real.LoadAndParseTextFiler(type, currentUserName);
            public Task ClearFilter() => _real.ClearFilter();
            public Task<IEnumerable<FlightListItemDto>> SortByDefault() => _real.SortByDefault();
            public void GetDateTimeByStdCode(int code, out DateTime s, out DateTime e) => _real.GetDateTimeByStdCode(code, out s, out e);
            public void SortList(ref IEnumerable<FlightListItemDto> list) => _real.SortList(ref list);
            public Task<IEnumerable<FlightListItemDto>> HandleFilterData() => _real.HandleFilterData();
            public Task<IEnumerable<FlightListItemDto>> FilterData() => _real.FilterData();
        }

        [Fact]
        public void Refresh_AfterAFailedUpdate_TheListIsNotLeftBusy()
        {
            var phone = _jobs.LogIn();
            Loaded(phone);
            var vm = (FlightListViewModel)phone.Run(() => phone.Find("panelFlightList").BindingContext);
            var field = typeof(FlightListViewModel).GetField(nameof(FlightListViewModel._filterSettings));
            var real = (IFilterSettings)field.GetValue(vm);
            try
            {
                field.SetValue(vm, new FailingOnce(real));
                phone.Tap("imgRefresh");
                Assert.True(Until(() => !Busy(phone) && !vm.IsBusyUpdateList), phone.Show());

                // The next refresh runs again and brings the server's change.
                var flight = _jobs.Server.Store.Flights.Single(f => f.Id == 101);
                var (dest, edit) = (flight.Dest, flight.LastEdit);
                try
                {
                    flight.Dest = "EHAM";
                    flight.LastEdit = DateTime.UtcNow.AddMinutes(5);
                    phone.Tap("imgRefresh");
                    Assert.True(Until(() => phone.Find("EKCH-EHAM") != null && !Busy(phone)), phone.Show());
                }
                finally { (flight.Dest, flight.LastEdit) = (dest, edit); }
            }
            finally { field.SetValue(vm, real); }
        }
    }
}
