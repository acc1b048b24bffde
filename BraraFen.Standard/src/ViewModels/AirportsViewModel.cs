/*
 * Backs the airports screen. The constructor loads the airport list from a CSV resource embedded
 * in the assembly. Changes to the map centre and zoom are passed on to the attached page. Two tap
 * commands fetch NOTAMs or weather for the selected airport from the API and open a results page.
 * IsNotamsRunning and IsWXRunning are shared guards, so only one of the two requests runs at a
 * time. ActivateAirportDetailsAsync builds the airport document rows by asking the PDF repository
 * which documents are already stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.Interfaces;
using BraraFen.Standard.Views;
using Naxam.Mapbox;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    public class AirportsViewModel : GALRANIA.Core.Common.Base.BaseViewModel
    {
        private readonly IDalServices _dalServices;
        private readonly IApiServices _apiServices;
        /// <summary>
        /// Page that receives map centre and zoom updates; it must be assigned before
        /// CenterLocation or CurrentZoom change.
        /// </summary>
        private AirportsPage _currentAirportPage;
        private AirportModel _selectedAirport;
        /// <summary>
        /// Set while a NOTAM request is in flight; also checked by WXTapped so the two requests
        /// never overlap.
        /// </summary>
        private bool _isNotamsRunning;
        /// <summary>
        /// Set while a weather request is in flight; also checked by NotamTapped.
        /// </summary>
        private bool _isWXRunning;
        private LatLng _centerLocation;
        private double _currentZoom;

        public AirportsPage CurrentAirportPage
        {
            get => _currentAirportPage;
            set
            {
                if (Equals(_currentAirportPage, value))
                {
                    return;
                }

                _currentAirportPage = value;
                RaisePropertyChanged(nameof(CurrentAirportPage));
            }
        }

        public List<FlightDetialListItem> AirportDetails
        {
            get => _airportDetails;
            set
            {
                if (Equals(AirportDetails, value))
                {
                    return;
                }

                _airportDetails = value;
                RaisePropertyChanged(nameof(AirportDetails));
            }
        }

        public List<AirportModel> Airports
        {
            get => _airports;
            set
            {
                if (Equals(Airports, value))
                {
                    return;
                }

                _airports = value;
                RaisePropertyChanged(nameof(Airports));
            }
        }

        public AirportModel SelectedAirport
        {
            get
            {
                return _selectedAirport;
            }
            set
            {
                if (Equals(_selectedAirport, value))
                {
                    return;
                }

                _selectedAirport = value;
                RaisePropertyChanged(nameof(SelectedAirport));
            }
        }

        /// <summary>
        /// Each read of this property returns a new Command over the same method. Repeated taps are
        /// blocked by the running flags, not by CanExecute.
        /// </summary>
        public ICommand NotamTappedCommand => new Command(NotamTapped);

        public ICommand WXTappedCommand => new Command(WXTapped);

        public bool IsNotamsRunning
        {
            get => _isNotamsRunning;
            set
            {
                if (_isNotamsRunning == value)
                {
                    return;
                }

                _isNotamsRunning = value;
                RaisePropertyChanged(nameof(IsNotamsRunning));
            }
        }

        public bool IsWXRunning
        {
            get => _isWXRunning;
            set
            {
                if (_isWXRunning == value)
                {
                    return;
                }

                _isWXRunning = value;
                RaisePropertyChanged(nameof(IsWXRunning));
            }
        }

        public LatLng CenterLocation
        {
            get => _centerLocation;
            set
            {
                if (_centerLocation == value)
                {
                    return;
                }

                _centerLocation = value;
                RaisePropertyChanged(nameof(CenterLocation));
                // The page is updated after the change notification. If CurrentAirportPage is
                // still null at this point, the setter throws.
                CurrentAirportPage.SetMapCenter(value);
            }
        }

        public double CurrentZoom
        {
            get => _currentZoom;
            set
            {
                if (_currentZoom == value)
                {
                    return;
                }

                _currentZoom = value;
                RaisePropertyChanged(nameof(CurrentZoom));
                // Same ordering and precondition as CenterLocation: the page must already be
                // attached.
                CurrentAirportPage.SetZoomLevel(value);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so bindings see an empty list rather
        /// than null until data arrives.
        /// </summary>
        private List<FlightDetialListItem> _airportDetails = new List<FlightDetialListItem>();
        private List<AirportModel> _airports = new List<AirportModel>();

        public AirportsViewModel(IDalServices dalServices, IApiServices apiServices)
        {
            _dalServices = dalServices;
            _apiServices = apiServices;

            // The load is synchronous and runs during construction, so the airport list is ready
            // as soon as the view model exists.
            Airports = GetAirportsFromCsv();
        }

        private List<AirportModel> GetAirportsFromCsv()
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream("BraraFen.Standard.Airports.csv"))
            using (var reader = new StreamReader(stream))
            {
                // Rows are split on line feeds only. Each row is later handed whole to the
                // AirportModel constructor.
                var airportsRowList = reader.ReadToEnd().Split("\n").ToList();
                // With more than two elements, the first row and the last element are dropped. For
                // example, "H\nA\nB\n" splits into ["H","A","B",""], and the two removals leave
                // ["A","B"]. With two or fewer elements nothing is removed.
                if (airportsRowList.Count > 2)
                {
                    airportsRowList.RemoveAt(airportsRowList.Count - 1);
                    airportsRowList.RemoveAt(0);
                }

                // Each remaining row becomes one AirportModel through that model's string
                // constructor.
                return airportsRowList.Select(m => new AirportModel(m)).ToList();
            }
        }

        private async Task ActivateAirportDetailsAsync(int airportId)
        {
            try
            {
                List<FlightDetialListItem> items = new List<FlightDetialListItem>();

                // The repository comes from a lifetime scope on the static Autofac container. The
                // same repository instance is also handed to every list item built below.
                await using (ILifetimeScope scope = StartUp._containerAutoFac.BeginLifetimeScope())
                {
                    IPdfRepository pdfRepository = scope.Resolve<IPdfRepository>();
                    // Produces exactly two rows, in this order: airport documents, then airport
                    // charts.
                    foreach (PdfDocType itemDocType in new[] { PdfDocType.AirportDocuments, PdfDocType.AirportCharts })
                    {
                        (bool isExists, DateTime? lastUpdate) = await pdfRepository.CheckDocExists(itemDocType, airportId);
                        // The resource key is built from the enum name, for example
                        // "doc_title_AirportCharts". If the document is already stored, the row
                        // gets the redownload icon and its last update date; otherwise it gets the
                        // download icon.
                        FlightDetialListItem newItem = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository)
                        {
                            Title = AppResource.ResourceManager.GetString("doc_title_" + itemDocType),
                            Image1Path = Utils.ImageFolder + (isExists ? "redownload_doc.png" : "icon_download.png"),
                            DownloadDate = lastUpdate,
                            ItemDownloaded = isExists,
                            DocType = itemDocType,
                            FlightId = airportId
                        };

                        // Uploaded and combined document types get a long title before download
                        // and a short one after it. Every other type keeps the resource title set
                        // above.
                        newItem.Title = itemDocType switch
                        {
                            PdfDocType.UploadedDocuments =>
                                !isExists ? AppResource.doc_title_UploadedDocuments : AppResource.doc_title_UploadedDocumentsShort,
                            PdfDocType.CombineDocuments => !isExists
                                ? AppResource.doc_title_CombineDocuments
                                : AppResource.doc_title_CombineDocumentsShort,
                            _ => newItem.Title
                        };

                        items.Add(newItem);
                    }

                    // The list is assigned once, after both rows are built, so the view gets a
                    // single change notification.
                    AirportDetails = items;
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is tracked and AirportDetails keeps its previous value.
                ex.TrackErrorWithAdditionalParam();
            }
        }

        private async void NotamTapped()
        {
            // Returns early if either request is already running. The flag is set before the
            // connectivity check, so taps made while the offline alert is showing are ignored too.
            if (IsWXRunning || IsNotamsRunning)
            {
                return;
            }

            IsNotamsRunning = true;

            if (!Utils.IsInternet())
            {
                await Application.Current.MainPage.DisplayAlert("Offline mode", "You are offline. You can not get NOTAMs.", "OK");
                // The flag must be cleared on every exit path; if it stays set, both commands
                // remain blocked.
                IsNotamsRunning = false;
                return;
            }

            // SelectedAirport must be set before the command runs, because its Icao is read here
            // and below.
            Console.WriteLine("ICAO: " + SelectedAirport.Icao);
            // Asks for the selected airport's NOTAMs valid at the current local time, without
            // filtering. The session ID falls back to an empty string when none is stored.
            GetAirportNotamsRequest request = new GetAirportNotamsRequest() {
                SessionID = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty),
                ICAOList = new List<string>() { SelectedAirport.Icao },
                ValidTime = DateTime.Now,
                Filtered = false,
            };

            var notamsEnvelope = await _apiServices.GetAirportNOTAMS<AirportNotamsEnvelopeResponse>(request);
            // The null-conditional chain gives null if any level of the response envelope is
            // missing.
            GetAirportNotamsResult result = notamsEnvelope?.Body?.GetAirportNotamsResponse?.GetAirportNotamsResult;

            // A null result, a null NOTAM list and an empty list are all treated the same way:
            // show an error alert.
            if (result == null || (result.Notams?.Notam?.Count ?? 0) == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "The " + SelectedAirport.Icao + " does not contain Notam.", "OK");
            }
            else
            {
                // Only number, text and the two levels are copied from each response NOTAM into
                // the display model.
                List<NotamModel> notams = new List<NotamModel>();
                foreach (var notam in result.Notams.Notam)
                {
                    notams.Add(new NotamModel()
                    {
                        Number = notam.Number,
                        Text = notam.Text,
                        FromLevel = notam.FromLevel,
                        ToLevel = notam.ToLevel
                    });
                }

                var notamsPageViewModel = new NotamsPageViewModel()
                {
                    Notams = notams,
                    AirportName = SelectedAirport.FullName
                };
                // The results page receives the prebuilt view model, which carries the list and
                // the airport's full name.
                await App.NavigationService.NavigateAsync(nameof(NotamsPage), notamsPageViewModel, true);
            }

            // Cleared only after the alert is dismissed or navigation completes, so a second tap
            // during either is ignored.
            IsNotamsRunning = false;
        }

        private async void WXTapped()
        {
            // Uses the same guard pair as NotamTapped, which keeps weather and NOTAM requests
            // mutually exclusive.
            if (IsWXRunning || IsNotamsRunning)
            {
                return;
            }

            IsWXRunning = true;
            if (!Utils.IsInternet())
            {
                await Application.Current.MainPage.DisplayAlert("Offline mode", "You are offline. You can't get WXs.", "OK");
                IsWXRunning = false;
                return;
            }

            // Requests airport data for the single ICAO code of the selected airport, with the
            // same session fallback.
            GetAirportRequest request = new GetAirportRequest() {
                SessionID = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty), ICAO = SelectedAirport.Icao
            };
            var airportEnvelope = await _apiServices.GetAirport<AirportDetialResponseEnvelope>(request);
            // METAR and TAF are read separately from the same result; either one can be null.
            var metar = airportEnvelope?.Body?.GetAirportResponse?.GetAirportResult?.Metar;
            var taf = airportEnvelope?.Body?.GetAirportResponse?.GetAirportResult?.TAF;

            // The error is shown only when the METAR is blank and the TAF is missing or has blank
            // text and blank type. For example, a METAR with no TAF still yields one entry.
            if (string.IsNullOrWhiteSpace(metar) && (taf == null || (string.IsNullOrWhiteSpace(taf.Text) && string.IsNullOrWhiteSpace(taf.Type))))
            {
                await Application.Current.MainPage.DisplayAlert("Error", $"The {SelectedAirport.Icao} does not contain WX.", "OK");
            }
            else
            {
                List<WXModel> wxList = new List<WXModel>();
                if (taf != null)
                {
                    // Puts each TAF change group (BECMG, PROB, TEMPO) on its own line, e.g. "...
                    // BECMG 1012/1014 ..." becomes "...\nBECMG 1012/1014 ...". A TAF with a type
                    // but null text keeps its null text.
                    taf.Text = taf.Text?.Replace("BECMG", "\nBECMG");
                    taf.Text = taf.Text?.Replace("PROB", "\nPROB");
                    taf.Text = taf.Text?.Replace("TEMPO", "\nTEMPO");
                    // Exactly one WXModel is created, carrying the METAR together with a copy of
                    // the reformatted TAF.
                    wxList.Add(new WXModel() { Metar = metar, Taf = new TAFModel() { Type = taf.Type, Text = taf.Text } });
                }
                else
                {
                    // Without a TAF, the entry holds only the METAR, which may be blank if the TAF
                    // branch was not reached.
                    wxList.Add(new WXModel() { Metar = metar });
                }

                var wxPageViewModel = new WXPageViewModel()
                {
                    WXs = wxList,
                    AirportName = SelectedAirport.FullName
                };

                // Navigation follows the same pattern as the NOTAM page, using the prepared
                // weather view model.
                await App.NavigationService.NavigateAsync(nameof(WXPage), wxPageViewModel, true);
            }

            // Reset after the alert or navigation completes, which allows either command to run
            // again.
            IsWXRunning = false;
        }
    }
}
