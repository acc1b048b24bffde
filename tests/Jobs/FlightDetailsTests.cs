/*
 * Drives flight details on simulated phones and tablets against the test server held by
 * JobFixture. The tests open a flight, download each document type, view and share a PDF, and show
 * the route map and summary. They also send the route to a connected app and check filing rights,
 * delay and cancel. Open taps the flight in the list and waits until the details view model holds
 * the loaded flight. Row, Download and Age find a document row by its title and read or tap inside
 * it. Tests that change server filings or routes put the old values back in finally, because the
 * server store is shared by the whole job collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using BraraFen.Standard;
using BraraFen.Standard.ViewModels;
using BraraFen.Standard.Views;
using BraraFen.Standard.Views.FlightDetials;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Services.ConnectedApps;
using Naxam.Controls.Forms;
using Phone;
using Server;
using Xamarin.Forms;
using Xunit;

namespace BraraFen.Tests.Jobs
{
    /// <summary>Jobs 14–22: flight details, documents, viewer, map, summary, upload to, filing status, delay, cancel.</summary>
    [Collection(JobCollection.Name)]
    public class FlightDetailsTests
    {
        readonly JobFixture _jobs;

        public FlightDetailsTests(JobFixture jobs) => _jobs = jobs;

        /// <summary>Logs in, opens the flight's details and waits until the flight has loaded (the rows ignore a press before it).</summary>
        DeviceHost Open(string flightNo, User user = null)
        {
            var phone = TapFlight(_jobs.LogIn(user), flightNo);
            // The printed log is added to the message so a failed login can be told from a slow
            // load.
            Assert.True(phone.WaitFor("Upload to", 20000), phone.Show() + string.Join("\n", phone.Printed));
            Assert.True(Until(() => phone.Run(() => Details(phone)?.FlightDetial != null)), phone.Show());
            return phone;
        }

        /// <summary>Taps the flight row until its details page opens (the list ignores taps while it updates).</summary>
        static DeviceHost TapFlight(DeviceHost phone, string flightNo)
        {
            // If the flight is not listed within 10 s, the list is refreshed once and then given
            // another 20 s.
            if (!phone.WaitFor(flightNo, 10000)) phone.Tap("imgRefresh");
            Assert.True(phone.WaitFor(flightNo, 20000), phone.Show());
            // Up to 60 tries half a second apart, about 30 s; the loop ends as soon as the list
            // page is no longer on top.
            for (var i = 0; i < 60 && phone.TopPage is FlightListPage; i++)
            {
                // The row can vanish while the list rebuilds, so it is only tapped when found.
                if (phone.Find(flightNo) != null) phone.Tap(flightNo);
                Thread.Sleep(500);
            }
            return phone;
        }

        /// <summary>The view model of the details page on top.</summary>
        static FlightDetailsViewModel Details(DeviceHost phone) => phone.Run(() =>
            (phone.TopPage as FlightDetialsMain)?.FindByName<FlightDetialContent>("panelFlightDetails").BindingContext as FlightDetailsViewModel);

        static bool Until(Func<bool> test, int ms = 20000) => JobFixture.Until(test, ms);

        /// <summary>The row (or the Messages row) whose title label reads title.</summary>
        static Layout Row(DeviceHost phone, string title) => phone.Run(() =>
        {
            // Walks up from the title label to the first Grid with a child Grid holding an Image,
            // which is taken as the row, or stops at the page.
            Element e = phone.Find(title);
            while (e != null && !(e is Grid g && g.Children.OfType<Grid>().Any(c => c.Children.OfType<Image>().Any())) && !(e is Page))
                e = e.Parent;
            // A Page is not a Layout, so reaching the page yields null.
            return e as Layout;
        });

        /// <summary>Taps the download icon of a document row once the row shows (the Messages row comes with the filing status).</summary>
        static void Download(DeviceHost phone, string title)
        {
            // Rows can show late, so this polls until the title leads to a Grid row.
            Assert.True(Until(() => Row(phone, title) is Grid), title + "\n" + phone.Show());
            // The title is passed with the icon name to pick this row's icon among the identical
            // ones.
            phone.Tap("icon_download.png", title);
        }

        /// <summary>The download-age text and its colour under a row's title.</summary>
        static (string text, Color color) Age(DeviceHost phone, string title) => phone.Run(() =>
        {
            // All labels inside the row's stack layouts in order; index 1 is read as the age,
            // which relies on that label order in the row.
            var labels = ((Grid)Row(phone, title)).Children.OfType<StackLayout>().SelectMany(s => s.Children.OfType<Label>()).ToList();
            return (labels[1].Text, labels[1].TextColor);
        });

        /// <summary>Runs an action that changes a flight's filing on the server, then puts the filing back.</summary>
        void KeepingFiling(string flightNo, Action action)
        {
            // The flight is found by LogId characters 3 to 5, so BRA101-01 matches 101; its filing
            // is then looked up by Gufi.
            var filing = _jobs.Server.Store.Filing(_jobs.Server.Store.Flights.Single(f => f.LogId.Substring(3, 3) == flightNo).Gufi);
            // The four values that delay and cancel change are saved, and they are restored in
            // finally even when an assert fails.
            var (status, cancelled, minutes, eobt) = (filing.Status, filing.Cancelled, filing.DelayedMinutes, filing.Eobt);
            try { action(); }
            finally { (filing.Status, filing.Cancelled, filing.DelayedMinutes, filing.Eobt) = (status, cancelled, minutes, eobt); }
        }

        /// <summary>
        /// False when nothing has that name or it is not a VisualElement.
        /// </summary>
        static bool Visible(DeviceHost phone, string name) => phone.Run(() => (phone.Find(name) as VisualElement)?.IsVisible == true);

        static string Text(DeviceHost phone, string name) => phone.Run(() => (phone.Find(name) as Label)?.Text);

        [Fact]
        public void Job14_Details_OpensTitledWithTheFlightId_RowsAndFreshFilingStatus()
        {
            var phone = Open("101");
            Assert.Equal("BRA101-01", phone.Run(() => phone.TopPage.Title));
            foreach (var row in new[] { "Route map", "Flight summary", "Itinerary", "Flight log", "WX", "NOTAMs", "ATC", "Wind and temperature",
                         "Significant weather", "Cross section", "Uploaded documents", "Combined documents", "Upload to" })
                Assert.NotNull(phone.Find(row));
            // The filing service's status and EOBT show on the first opening.
            Assert.True(Until(() => Text(phone, "lblFilingStatus") == "Filing (Acknowledged)"), phone.Show());
            // The EOBT label shows the server's scheduled UTC time of flight id 101 as day and
            // hours:minutes.
            Assert.Equal("EOBT " + _jobs.Server.Store.Flights.First(f => f.Id == 101).StdUtc.ToString("dd HH:mm"), Text(phone, "lblEobt"));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED") || l.StartsWith("[AppCenter] error"));
            phone.Stop();
        }

        [Fact]
        public void Job14_Details_TheNextFlightOpenedShowsOnlyItsOwnValues()
        {
            var phone = Open("407");
            Assert.True(Until(() => Text(phone, "lblFilingStatus") == "Filing (Pending)"), phone.Show());
            phone.Back();
            // What the next flight's page shows the moment it appears, before its own load ends.
            string shown = null;
            phone.Run(() =>
            {
                // Runs for the first page that appears after this point. ??= keeps only that first
                // value, and a page other than the details page records an empty string.
                Application.Current.PageAppearing += (s, page) => shown ??= (page as FlightDetialsMain)?
                    .FindByName<FlightDetialContent>("panelFlightDetails").FindByName<Label>("lblFilingStatus").Text ?? "";
                return 0;
            });
            TapFlight(phone, "306");
            Assert.True(Until(() => shown != null), phone.Show());
            // Pending belongs to flight 407, so seeing it here would mean the previous flight's
            // status carried over.
            Assert.NotEqual("Filing (Pending)", shown);
            Assert.True(Until(() => Text(phone, "lblFilingStatus") == "Filing (Sent)"), phone.Show());
            // Flight 306 has id 106 on the server.
            Assert.Equal(106, Details(phone).FlightId);
            phone.Stop();
        }

        [Fact]
        public void Job15_Documents_EachTypeDownloadsAndShowsNow()
        {
            var phone = Open("305");
            foreach (var row in new[] { "Itinerary", "Flight log", "Messages", "WX", "NOTAMs", "ATC", "Wind and temperature", "Significant weather",
                         "Cross section", "Uploaded documents", "Combined documents" })
            {
                Download(phone, row);
                // Age looks the two document rows up by their title without the word documents.
                Assert.True(Until(() => Age(phone, row.Replace(" documents", "")).text == "Now"), row + "\n" + phone.Show());
            }
            // Eleven rows give eleven files under the data folder's files directory, each one a
            // PDF by its header.
            var files = Directory.GetFiles(Path.Combine(phone.Run(() => DeviceHost.DataDir), "files"), "*", SearchOption.AllDirectories);
            Assert.Equal(11, files.Length);
            Assert.All(files, f => Assert.StartsWith("%PDF", File.ReadAllText(f)));
            // WX downloaded 40 min ago turn red (over 30 min); NOTAMs not yet (over 3 h). The page reads the dates on return.
            var pdfs = StartUp._containerAutoFac.Resolve<IPdfRepository>();
            // The app's own container is used to backdate the WX and NOTAMs rows to 40 minutes
            // ago, keyed as id, space, type number.
            foreach (var type in new[] { PdfDocType.wx, PdfDocType.notams })
                pdfs.InsertOrUpdatePdf(new DbPdf { Id = "105 " + (int)type, FlightId = 105, DocType = (int)type, DownloadTime = DateTimeOffset.UtcNow.AddMinutes(-40) }).GetAwaiter().GetResult();
            // Opening the viewer and coming back makes the details page read the dates again.
            phone.Tap("WX");
            Assert.True(Until(() => phone.TopPage is DisplayPdfPage), phone.Show());
            phone.Back();
            Assert.True(Until(() => Age(phone, "WX") == ("40min", Color.Red)), phone.Show());
            // Same age, but under the NOTAMs limit the text stays black.
            Assert.Equal(("40min", Color.Black), Age(phone, "NOTAMs"));
            Assert.DoesNotContain(phone.Printed, l => l.StartsWith("TOAST") || l.StartsWith("UNHANDLED"));
            phone.Stop();
        }

        [Fact]
        public void Job15_Documents_ATypeTheServerHasNoneOf_GivesItsToastAndStaysUndownloaded()
        {
            // Flight 306 (id 106) has no messages: the server answers Succeed=false.
            var phone = Open("306");
            Download(phone, "Messages");
            Assert.True(phone.WaitForPrinted("TOAST: ", 20000), phone.Show());
            Download(phone, "Uploaded documents");
            Assert.True(Until(() => phone.Printed.Count(l => l.StartsWith("TOAST")) == 2), phone.Show());
            // Every toast, the Messages one included, is expected to read No uploaded documents.
            Assert.All(phone.Printed.Where(l => l.StartsWith("TOAST")), l => Assert.Equal("TOAST: No uploaded documents", l));
            // Half a second for any late update before checking that neither row was marked Now.
            Thread.Sleep(500);
            Assert.NotEqual("Now", Age(phone, "Messages").text);
            Assert.NotEqual("Now", Age(phone, "Uploaded documents").text);
            // Either the files folder was never made or it holds no file.
            Assert.False(Directory.Exists(Path.Combine(phone.Run(() => DeviceHost.DataDir), "files"))
                         && Directory.GetFiles(Path.Combine(phone.Run(() => DeviceHost.DataDir), "files"), "*", SearchOption.AllDirectories).Any());
            phone.Stop();
        }

        [Fact]
        public void Job16_Viewer_OpensTheDownloadedFileAndShares()
        {
            var phone = Open("101");
            phone.Tap("WX");
            // Until gives up after 2 s while the details page stays on top, which is the expected
            // outcome here.
            Assert.False(Until(() => !(phone.TopPage is FlightDetialsMain), 2000), phone.Show()); // not downloaded: nothing opens
            Download(phone, "WX");
            Assert.True(Until(() => Age(phone, "WX").text == "Now"), phone.Show());
            phone.Tap("WX");
            Assert.True(Until(() => phone.TopPage is DisplayPdfPage), phone.Show());
            // The viewer's source is taken as the file path, which must exist on disk.
            var path = phone.Run(() => phone.TopPage.FindByName<Telerik.XamarinForms.PdfViewer.RadPdfViewer>("pdfViewer").Source?.ToString());
            Assert.True(File.Exists(path), path);
            phone.Tap("tablet_share_popover_icon.png");
            Assert.True(phone.WaitForPrinted("SHARE: ", 5000));
            // The share line must end with that same path.
            Assert.Contains(phone.Printed, l => l.StartsWith("SHARE: ") && l.EndsWith(path));
            phone.Stop();
        }

        [Fact]
        public void Job17_RouteMap_PhonePage_DrawsTheRouteAndFitsIt()
        {
            var phone = Open("101");
            // Read before leaving the page, while the details view model is still reachable from
            // the top page.
            var points = Details(phone).FlightDetial.RoutePoints;
            phone.Tap("Route map");
            Assert.True(Until(() => phone.TopPage is FlightMapPage), phone.Show());
            var map = phone.Run(() => phone.TopPage.FindByName<StackLayout>("mapContainer").Children.OfType<MapView>().Single());
            // Three or more layers show the route has been drawn, so the camera checks below read
            // the fitted view.
            Assert.True(Until(() => phone.Run(() => map.Functions.GetLayers().Count()) >= 3), phone.Show());
            // EKCH (55.6, 12.7) to EGLL (51.5, -0.5): the centre is the route's box middle.
            Assert.Equal((55.618 + 51.471) / 2, map.Center.Lat, 2);
            Assert.Equal((12.656 - 0.462) / 2, map.Center.Long, 2);
            // The zoom only has to fit the whole route, so a range is checked.
            Assert.InRange(map.ZoomLevel, 3, 7);
            // The route's points keep the server's accumulated times.
            Assert.Equal(_jobs.Server.Store.Legs(_jobs.Server.Store.Flights.First(f => f.Id == 101)).Select(l => l.minutes),
                points.Select(p => p.AccTime).ToList());
            phone.Stop();
        }

        [Fact]
        public void Job17_RouteMap_ARouteOfOnePoint_ShowsTheMapWithoutDrawingIt()
        {
            // Every flight of the pilot is cut to its first point, so any flight the phone or
            // tablet opens has one point. The full lists are kept to be restored in finally.
            var flights = _jobs.Server.Store.FlightsOf(_jobs.Pilot).ToList();
            var routes = flights.Select(f => f.Points).ToList();
            flights.ForEach(f => f.Points = f.Points.Take(1).ToList());
            try
            {
                var phone = Open("101");
                phone.Tap("Route map");
                Assert.True(Until(() => phone.TopPage is FlightMapPage), phone.Show());
                var map = phone.Run(() => phone.TopPage.FindByName<StackLayout>("mapContainer").Children.OfType<MapView>().Single());
                // With one point nothing is drawn: the map has no layers and no unhandled error is
                // printed.
                Assert.Empty(phone.Run(() => map.Functions.GetLayers().ToList()));
                Assert.DoesNotContain(phone.Printed, l => l.StartsWith("UNHANDLED"));

                var tablet = _jobs.LogIn(tablet: true);
                // The tablet shows the map in a panel of its own page, and the same empty layer
                // list is expected there.
                Assert.True(Until(() => tablet.Run(() => tablet.Find("mapViewContainer") is StackLayout s && s.Children.OfType<MapView>().Any())), tablet.Show());
                Assert.Empty(tablet.Run(() => ((StackLayout)tablet.Find("mapViewContainer")).Children.OfType<MapView>().Single().Functions.GetLayers().ToList()));
                tablet.Stop();
            }
            finally
            {
                for (var i = 0; i < flights.Count; i++) flights[i].Points = routes[i];
            }
        }

        [Fact]
        public void Job17_18_Tablet_MapPanelThenSummaryPanel()
        {
            var tablet = _jobs.LogIn(tablet: true);
            Assert.True(tablet.WaitFor("Flight summary", 30000), tablet.Show());
            Assert.True(Until(() => tablet.Run(() => tablet.Find("mapViewContainer") is StackLayout s && s.Children.OfType<MapView>().Any())), tablet.Show());
            // The details panel ignores taps while it loads (and 2.5 s after): tap until the summary shows.
            Assert.True(Until(() =>
            {
                tablet.Tap("Flight summary");
                // Each tap gets one second for the summary text to show, and the outer Until
                // repeats the tap until its own 20 s run out.
                return Until(() => tablet.Find("Light turbulence") != null, 1000);
            }), tablet.Show());
            tablet.Stop();
        }

        [Fact]
        public void Job18_Summary_PhonePage_OrTheNoSummaryNotice()
        {
            var phone = Open("101");
            phone.Tap("Flight summary");
            Assert.True(Until(() => phone.TopPage is FlightSummaryPage), phone.Show());
            Assert.Contains("Light turbulence expected over the North Sea", Text(phone, "labelInfo"));
            phone.Stop();

            phone = Open("306");
            phone.Tap("Flight summary");
            Assert.True(Until(() => phone.TopPage is FlightSummaryPage), phone.Show());
            // Flight 306 has no summary, so the notice panel shows instead of text.
            Assert.True(Visible(phone, "panelNoInfo"), phone.Show());
            phone.Stop();
        }

        [Fact]
        public void Job19_UploadTo_NoneSwitchedOnAlerts_ChosenAppsLinkOpens()
        {
            var phone = Open("101");
            phone.Tap("Upload to");
            // With no connected app switched on, the alert comes before any choice.
            Assert.True(phone.WaitForPrinted("ALERT: No Applications", 10000), phone.Show());

            // AddApp returns a task; Wait gives it 10 s and must report completion.
            Assert.True(phone.Run(() => ConnectedAppsHelper.AddApp("Garmin Pilot™")).Wait(10000));
            var schemes = Environment.GetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES");
            // Marks the app's scheme as installed for the launch check; the old value is restored
            // in finally.
            Environment.SetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES", "garminpilot");
            string opened;
            try
            {
                // The queued answer picks the app from the list that the tap brings up.
                phone.Answers.Enqueue("Garmin Pilot™");
                opened = JobFixture.ConsoleOf(() => phone.Tap("Upload to"), "[Launcher] open ");
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES", schemes);
            }
            // The link carries departure EKCH, destination EGLL and the route points joined by
            // encoded spaces.
            Assert.Contains("[Launcher] open garminpilot://flightplan?departure=EKCH&destination=EGLL&route=EKCH%20VEDAR%20TOPPA%20REFSO%20LOGAN%20EGLL", opened);
            phone.Stop();
        }

        [Fact]
        public void Job20_FilingStatus_ActionsAndMessagesOnlyWithRights()
        {
            var phone = Open("101");
            // The default user sees both the actions button and the messages row.
            Assert.True(Until(() => Visible(phone, "btnActions") && Visible(phone, "messagesRow")), phone.Show());
            phone.Stop();

            phone = Open("101", _jobs.FirstOfficer);
            Assert.True(Until(() => Text(phone, "lblFilingStatus") != null), phone.Show());
            // After the status has loaded, one more second lets any late visibility change happen
            // before checking that both stay hidden.
            Thread.Sleep(1000);
            Assert.False(Visible(phone, "btnActions") || Visible(phone, "messagesRow"), phone.Show());
            phone.Stop();
        }

        [Fact]
        public void Job21_Delay_PickTheLastAllowedMinute_TheServiceDelaysIt()
        {
            KeepingFiling("407", () =>
            {
                var phone = Open("407");
                Assert.True(Until(() => Visible(phone, "btnActions")), phone.Show());
                phone.Tap("btnActions");
                // The buttons act on the flight the page loads; its title shows once it has.
                Assert.True(Until(() => phone.Run(() => phone.TopPage.Title) == "Actions BRA407-01"), phone.Show());
                phone.Tap("btnDelay");
                // The hour list fills after the page loads; picking earlier would find no items.
                Assert.True(Until(() => phone.Run(() => (phone.Find("hourPicker") as Picker)?.ItemsSource?.Count > 0)), phone.Show());
                var vm = phone.Run(() => (BraraFen.Standard.ViewModels.DelayTimePickerViewModel)phone.TopPage.BindingContext);
                // MaximumDateTime comes from the page's view model, so the picked time is exactly
                // the last one it allows.
                var max = vm.MaximumDateTime;
                phone.Pick("datePicker", max.ToString("yyyy-MM-dd"));
                phone.Pick("hourPicker", max.Hour.ToString("00"));
                // The last allowed minute is offered in the last allowed hour.
                phone.Pick("minutePicker", max.Minute.ToString("00"));
                // Yes confirms the delay, and OK closes the success alert.
                phone.Answers.Enqueue("Yes");
                phone.Answers.Enqueue("OK");
                phone.Tap("btnDelay");
                Assert.True(phone.WaitForPrinted("ALERT: Success", 20000), phone.Show());
                // Either page may be on top after the alert; from the actions page, Back returns
                // to the details.
                Assert.True(Until(() => phone.TopPage is FlightDetialsMain || phone.TopPage is FilingActionsPage));
                if (phone.TopPage is FilingActionsPage) phone.Back();
                // EOBT now shows the picked time as day and hours:minutes.
                Assert.True(Until(() => Text(phone, "lblEobt") == "EOBT " + max.ToString("dd HH:mm")), phone.Show());
                phone.Stop();
            });
        }

        [Fact]
        public void Job22_Cancel_TheServiceCancelsItAndTheStatusShows()
        {
            KeepingFiling("204", () =>
            {
                // Cancel is done as the ops account, found by user name in the server store.
                var phone = Open("204", _jobs.Server.Store.Accounts.Users.First(u => u.User == "ops"));
                Assert.True(Until(() => Visible(phone, "btnActions")), phone.Show());
                phone.Tap("btnActions");
                // Flight 204's log id carries an -R suffix.
                Assert.True(Until(() => phone.Run(() => phone.TopPage.Title) == "Actions BRA204-01-R"), phone.Show());
                phone.Answers.Enqueue("Yes");
                phone.Answers.Enqueue("OK");
                phone.Tap("btnCancel");
                Assert.True(phone.WaitForPrinted("ALERT: Success", 20000), phone.Show());
                Assert.True(Until(() => phone.TopPage is FlightDetialsMain), phone.Show());
                // The details page shows the server's new status once it has reloaded.
                Assert.True(Until(() => Text(phone, "lblFilingStatus") == "Filing (Cancelled)"), phone.Show());
                phone.Stop();
            });
        }
    }
}
