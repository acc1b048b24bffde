/*
 * Drives the app on simulated devices from JobFixture through the Airports tab, its NOTAM and WX
 * pages, and the Routes and Flight watch tabs. Each test sets BRARAFEN_POSITION before logging in,
 * so the device reports that position or a denied permission. The variable's value is read at
 * construction and restored in Dispose. Because the variable is process-wide, the shared job
 * collection and the assembly-wide serial setting keep tests from overlapping. Failing asserts
 * carry phone.Show() so the screen is printed.
 */
using System;
using System.Linq;
using BraraFen.Standard.Controls;
using GALRANIA.Core.Common.Keys.Enums;
using Naxam.Controls.Forms;
using Naxam.Mapbox;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace BraraFen.Tests.Jobs
{
    /// <summary>Jobs 23–26: the Airports tab (map, search, map taps), its NOTAMs and WX pages, Routes and Flight watch.</summary>
    [Collection(JobCollection.Name)]
    public class AirportsTests : IDisposable
    {
        /// <summary>
        /// A position as latitude,longitude text for BRARAFEN_POSITION. Kastrup is the airport's
        /// full display name, used both as a search suggestion and as its map feature id.
        /// </summary>
        const string Copenhagen = "55.68,12.57";
        const string Kastrup = "EKCH/CPH-Copenhagen Kastrup";
        static readonly LatLng KastrupAt = new LatLng(55.6181, 12.6561);

        readonly JobFixture _jobs;
        /// <summary>
        /// Captured before any test changes it, so Dispose puts back the previous value, including
        /// none.
        /// </summary>
        readonly string _position = Environment.GetEnvironmentVariable("BRARAFEN_POSITION");

        public AirportsTests(JobFixture jobs) => _jobs = jobs;

        public void Dispose() => Environment.SetEnvironmentVariable("BRARAFEN_POSITION", _position);

        /// <summary>Logs in on a phone standing at the position and opens the Airports tab.</summary>
        DeviceHost OpenAirports(string position = Copenhagen, bool tablet = false)
        {
            // Set before LogIn so the phone created there reports this position.
            Environment.SetEnvironmentVariable("BRARAFEN_POSITION", position);
            var phone = _jobs.LogIn(tablet: tablet);
            phone.Tap("Airport");
            // The search box appearing marks the tab as open; its name is spelled as the page
            // spells it.
            Assert.True(phone.WaitFor("airpotsSearch"), phone.Show());
            return phone;
        }

        static MapView Map(DeviceHost phone, string name = "currentMap") => (MapView)phone.Find(name);

        static void Choose(DeviceHost phone, string search, string fullName)
        {
            phone.Type("airpotsSearch", search);
            phone.Tap(fullName);
        }

        static void AssertAt(LatLng expected, LatLng actual)
        {
            // Compared to four decimal places, so rounding in the map's centre does not fail the
            // check.
            Assert.Equal(expected.Lat, actual.Lat, 4);
            Assert.Equal(expected.Long, actual.Long, 4);
        }

        /// <summary>
        /// Converts the coordinate to a screen point on the current map and queries only the given
        /// layer. The result is the feature ids found there, empty when nothing is drawn at that
        /// point.
        /// </summary>
        static string[] FeaturesAt(DeviceHost phone, LatLng at, string layer) =>
            phone.Run(() => { var map = Map(phone); return map.Functions.QueryFeatures(map.ScreenPointOf(at), new[] { layer }).Select(f => f.Id).ToArray(); });

        [Fact]
        public void Airports_CentredOnThePosition_SearchFromTwoLetters_ChoosingPinsItAndShowsItsPanel()
        {
            var phone = OpenAirports();
            var map = Map(phone);
            AssertAt(new LatLng(55.68, 12.57), phone.Run(() => map.Center));
            // Zoom level 10 on first show, the same level the denied-location test expects.
            Assert.Equal(10, phone.Run(() => map.ZoomLevel));
            // The shipped list is on the map (clustered source) before anything is chosen.
            Assert.Equal(new[] { Kastrup }, FeaturesAt(phone, KastrupAt, "airports.layer"));

            // One letter gives no suggestions. From two letters the list holds matching airports,
            // so EKCH and EKBI show and ENGM does not.
            phone.Type("airpotsSearch", "k");
            Assert.Null(phone.Find(Kastrup));
            phone.Type("airpotsSearch", "ek");
            Assert.NotNull(phone.Find(Kastrup));
            Assert.NotNull(phone.Find("EKBI/BLL-Billund"));
            Assert.Null(phone.Find("ENGM/OSL-Oslo Gardermoen"));
            // WX and NOTAMS belong to the airport panel, which only appears once an airport is
            // chosen.
            Assert.Null(phone.Find("WX"));

            // Searching by part of the name also finds the airport, and choosing it fills the box
            // with the full name.
            Choose(phone, "kastrup", Kastrup);
            Assert.Equal(Kastrup, phone.Run(() => ((Telerik.XamarinForms.Input.RadAutoCompleteView)phone.Find("airpotsSearch")).Text));
            Assert.NotNull(phone.Find("WX"));
            Assert.NotNull(phone.Find("NOTAMS"));
            // Pinned: the orange selection layer holds it, the clustered source no longer does; the map moved there.
            Assert.Equal(new[] { Kastrup }, FeaturesAt(phone, KastrupAt, "airports.selected.layer"));
            Assert.Empty(FeaturesAt(phone, KastrupAt, "airports.layer"));
            AssertAt(KastrupAt, phone.Run(() => map.Center));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED"));
        }

        [Fact]
        public void AirportsMapTap_PicksAnAirport_EmptySpotClearsIt_ClusterZoomsIn()
        {
            var phone = OpenAirports();
            var map = Map(phone);

            // A tap on the pin selects the airport just as choosing it from the search list does.
            phone.MapTap("currentMap", KastrupAt.Lat, KastrupAt.Long);
            Assert.NotNull(phone.Find("WX"));
            Assert.Equal(Kastrup, phone.Run(() => ((Telerik.XamarinForms.Input.RadAutoCompleteView)phone.Find("airpotsSearch")).Text));
            Assert.Equal(new[] { Kastrup }, FeaturesAt(phone, KastrupAt, "airports.selected.layer"));

            // A spot with no airport: the pin goes back to the clustered source and the panel hides.
            phone.Run(() => { map.SimulateTap(new Xamarin.Forms.Point(20, 20)); return 0; });
            // The simulated tap at screen point 20,20 is taken as a spot with no airport; Run
            // needs a result, hence the return 0.
            Assert.Null(phone.Find("WX"));
            Assert.Empty(FeaturesAt(phone, KastrupAt, "airports.selected.layer"));
            Assert.Equal(new[] { Kastrup }, FeaturesAt(phone, KastrupAt, "airports.layer"));

            // Zoomed out, Kastrup and Malmo make one cluster: a tap zooms in one level (+0.3) on the spot.
            phone.Zoom("currentMap", 5);
            phone.MapTap("currentMap", KastrupAt.Lat, KastrupAt.Long);
            // 5 plus one level plus 0.3 gives 6.3, compared to six decimal places. The map centres
            // on the tapped cluster and no airport gets chosen.
            Assert.Equal(6.3, phone.Run(() => map.ZoomLevel), 6);
            AssertAt(KastrupAt, phone.Run(() => map.Center));
            Assert.Null(phone.Find("WX"));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED"));
        }

        [Fact]
        public void Airports_LocationDenied_DecliningSettingsCentresOnTheDefault_AlsoOnTheNextVisit()
        {
            // The centre used when no position is available; it is compared exactly, so the map
            // must hold these values unchanged.
            var defaultCentre = new LatLng(55.740278, 9.151944);
            Environment.SetEnvironmentVariable("BRARAFEN_POSITION", "denied");
            var phone = _jobs.LogIn();
            // The queued No answers the prompt that offers the location settings.
            phone.Answers.Enqueue("No");
            phone.Tap("Airport");
            Assert.True(phone.WaitForPrinted("ALERT: Geolocation permission is denied."), phone.Show());
            // Map may be null while the page is being built, hence the null-conditional and the
            // polling.
            Assert.True(JobFixture.Until(() => phone.Run(() => Map(phone)?.Center == defaultCentre)), phone.Show());
            Assert.Equal(10, phone.Run(() => Map(phone).ZoomLevel));

            // A new page (and map) each time the tab opens; the shared view model already holds the centre.
            phone.Tap("Route");
            // Queued again for the prompt on the second visit.
            phone.Answers.Enqueue("No");
            phone.Tap("Airport");
            Assert.True(JobFixture.Until(() => phone.Run(() => Map(phone)?.Center == defaultCentre && Map(phone).ZoomLevel == 10)), phone.Show());
            // Neither No led to the settings being opened.
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("OPEN SETTINGS"));
        }

        [Fact]
        public void AirportNotams_FromTheServer_WithNumberAndLevels()
        {
            var phone = OpenAirports();
            Choose(phone, "EKCH", Kastrup);
            phone.Tap("NOTAMS");
            Assert.True(phone.WaitFor("RWY 04L/22R CLSD DUE TO WIP"), phone.Show());
            var shown = phone.Show();
            Assert.Contains("PAGE: NOTAMS - " + Kastrup + " (NotamsPage)", shown);
            Assert.Contains("ILS RWY 12 NOT AVBL", shown);
            // Valid now only: the taxiway NOTAM starts in 30 hours.
            Assert.DoesNotContain("TWY A CLSD", shown);
            // The number after the slash may be any two digits; 000/999 are the levels shown with
            // it.
            Assert.Matches(@"Label: ""A0412/\d\d 000/999""", shown);
        }

        [Fact]
        public void AirportNotams_NoneOrOffline_Alert()
        {
            var phone = OpenAirports();
            Choose(phone, "EHAM", "EHAM/AMS-Amsterdam Schiphol");
            phone.Tap("NOTAMS");
            // EHAM has no NOTAMs on the server, so an error alert naming the airport comes instead
            // of a page.
            Assert.True(phone.WaitForPrinted("ALERT: Error | The EHAM does not contain Notam."), phone.Show());

            phone.Online(false);
            phone.Tap("NOTAMS");
            Assert.True(phone.WaitForPrinted("ALERT: Offline mode | You are offline. You can not get NOTAMs."), phone.Show());
            // Besides the alert, the screen shows an offline notice.
            Assert.Contains("You're offline", phone.Show());

            // Neither alert leaves the request marked running: back online the next tap fetches.
            phone.Online(true);
            Choose(phone, "EKCH", Kastrup);
            phone.Tap("NOTAMS");
            Assert.True(phone.WaitFor("RWY 04L/22R CLSD DUE TO WIP"), phone.Show());
        }

        [Fact]
        public void AirportWx_MetarAndTafSplitAtChangeGroups()
        {
            var phone = OpenAirports();
            Choose(phone, "EKCH", Kastrup);
            phone.Tap("WX");
            Assert.True(phone.WaitFor("METAR"), phone.Show());
            var shown = phone.Show();
            Assert.Contains("PAGE: WX - " + Kastrup + " (WXPage)", shown);
            Assert.Contains("Editor: \"METAR EKCH ", shown);
            // Each change group of the TAF starts its own line.
            Assert.Contains("Editor: \"TAF EKCH ", shown);
            Assert.Contains("\nTEMPO ", shown);
            Assert.Contains("\nBECMG ", shown);
            // No TEMPO, BECMG or PROB may follow any character other than a newline, so each one
            // starts a line.
            Assert.DoesNotMatch(@"[^\n](TEMPO|BECMG|PROB)", shown);
        }

        [Fact]
        public void AirportWx_NoneAlerts_MetarOnlyShowsNoTaf_OfflineAlerts()
        {
            var phone = OpenAirports();
            Choose(phone, "LEMD", "LEMD/MAD-Madrid Barajas");
            phone.Tap("WX");
            // LEMD has no WX at all, so an error alert comes instead of a page.
            Assert.True(phone.WaitForPrinted("ALERT: Error | The LEMD does not contain WX."), phone.Show());

            Choose(phone, "ENGM", "ENGM/OSL-Oslo Gardermoen");
            phone.Tap("WX");
            Assert.True(phone.WaitFor("METAR"), phone.Show());
            // With a METAR only, no FT label is shown.
            Assert.DoesNotContain("\"FT\"", phone.Show());
            // Back returns to the Airports tab before the next search.
            phone.Back();

            // A TAF that has a type but no text shows its type.
            Choose(phone, "EKBI", "EKBI/BLL-Billund");
            phone.Tap("WX");
            Assert.True(phone.WaitFor("FC"), phone.Show());
            phone.Back();

            // Offline, tapping WX for the last chosen airport gives the offline alert instead of a
            // page.
            phone.Online(false);
            phone.Tap("WX");
            Assert.True(phone.WaitForPrinted("ALERT: Offline mode | You are offline. You can't get WXs."), phone.Show());
        }

        [Fact]
        public void RoutesAndFlightWatch_FromTheBottomTabs_FlightWatchOnThePosition()
        {
            Environment.SetEnvironmentVariable("BRARAFEN_POSITION", Copenhagen);
            var phone = _jobs.LogIn();
            phone.Tap("Route");
            Assert.True(phone.WaitFor("Welcome to Routes page."), phone.Show());
            phone.Tap("FlightWatch");
            Assert.True(phone.WaitFor("map"), phone.Show());
            // Flight watch has its own map, named map, and centres it on the same position as the
            // Airports tab.
            AssertAt(new LatLng(55.68, 12.57), phone.Run(() => Map(phone, "map").Center));
            // The page sizes its tab bar for portrait, icons included.
            Assert.Equal(new[] { 56.0 }, phone.Run(() => ((StackLayout)phone.Find("mainContainerHorizontal")).Children.OfType<BottomTabMenuCell>()
                .Where(c => c.Type != BottomTabMenuType.Hamburger).Select(c => c.ImageWidth).Distinct().ToArray()));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED"));
        }
    }
}
