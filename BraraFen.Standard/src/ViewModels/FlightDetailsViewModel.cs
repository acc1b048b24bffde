/*
 * Backs the flight details screen: SetUserIdAsync stores the flight id, builds the list of rows
 * (route map, flight summary, one row per document type, upload), loads the flight, then refreshes
 * its filing state. When IsConnected is true the flight comes from the web service and is written
 * through the flight repository; otherwise the stored copy is mapped with the AutoMapper
 * configuration built in the constructor. Departure and destination display names are filled into
 * FlightDetial from the airport repository, the airport web service or the flight's alternate
 * airport list. ShowCancelDelayAsync asks the filing service for status and access rights, writes
 * them to Realm and replaces FlightDetial while keeping those airport names, so it must run after
 * the flight has loaded. Row presses go through HandleItemPressActionAsync, which dispatches on
 * the row title to map or summary navigation, an external app launch, or opening a stored PDF.
 */
using Autofac;
using AutoMapper;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.ConnectedApps;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.Interfaces;
using BraraFen.Standard.Convertors;
using BraraFen.Standard.Helper;
using BraraFen.Standard.Views;
using Microsoft.AppCenter;
using Microsoft.VisualStudio.Threading;
using Realms;
using Crew = GALRANIA.Core.Entities.Crew;
using RoutePoint = GALRANIA.Core.Entities.RoutePoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    /// <summary>
    /// Shared state: FlightDetial is set by GetFlightDetialAsync, has its airport display names
    /// filled in place by FillAirPortDetailsAsync, and is replaced by ShowCancelDelayAsync. Every
    /// repository is resolved from a child lifetime scope of StartUp._containerAutoFac that lives
    /// only for the call that needs it.
    /// </summary>
    public class FlightDetailsViewModel : BaseViewModel
    {
        #region Commands

        /// <summary>
        /// Assigned once in the constructor. It expects a FlightDetialListItem as its
        /// CommandParameter; any other parameter type is ignored by HandleItemPressActionAsync.
        /// </summary>
        public ICommand PressItemCommand
        {
            get => _pressItemCommand;
            private set
            {
                // Setting the same command instance again raises no PropertyChanged, so bindings
                // are not refreshed needlessly.
                if (Equals(_pressItemCommand, value)) return;
                _pressItemCommand = value;
                RaisePropertyChanged("PressItemCommand");
            }
        }

        #endregion Commands



        #region Private Fields
        private int _flightId;
        private DateTime _eobt;
        #endregion

        #region Public Properties
        /// <summary>
        /// Set by SetUserIdAsync before any loading starts, and copied into the Messages row so
        /// that row can find its PDF.
        /// </summary>
        public int FlightId
        {
            get => _flightId;
            set
            {
                if (_flightId == value) return;
                _flightId = value;
                RaisePropertyChanged("FlightId");
            }
        }
        /// <summary>
        /// The whole list is replaced at once by CreatelDetialListAsync. Changing a row's own
        /// properties, such as IsSelected, does not raise a change on MyItems.
        /// </summary>
        public List<FlightDetialListItem> MyItems
        {
            get => _myItems;
            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning the
                // same list instance again raises nothing, even if its contents changed.
                if (Equals(MyItems, value)) return;
                _myItems = value;
                RaisePropertyChanged("MyItems");
            }
        }



        /// <summary>
        /// Guards only _isBusy; no other field is read or written under this lock.
        /// </summary>
        private readonly object _synchro = new object();
        private List<FlightDetialListItem> _myItems = new List<FlightDetialListItem>();


        /// <summary>
        /// Gets or sets the estimated off-block time.
        /// </summary>
        /// <value>The estimated off-block time.</value>
        public DateTime EOBT
        {
            get => _eobt;

            set
            {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind counts
                // as unchanged and raises no event.
                if (DateTime.Equals(_eobt, value)) return;
                _eobt = value;
                RaisePropertyChanged("EOBT");
            }
        }

        /// <summary>
        /// "Filing" is shown until ShowCancelDelayAsync sets either "Filing" again or "Filing
        /// (status)".
        /// </summary>
        private string _filingStatus = "Filing";

        /// <summary>
        /// Gets or sets the current status of the flight.
        /// </summary>
        /// <value>The filing status</value>
        public string FilingStatus
        {
            get => _filingStatus;
            set
            {
                // Ordinal comparison, so a value that differs only in letter case still counts as
                // a change.
                if (string.Equals(_filingStatus, value, StringComparison.Ordinal)) return;
                _filingStatus = value;
                RaisePropertyChanged("FilingStatus");
            }
        }
        #endregion
        #region Commands

        private bool _hasCancelDelayAccess;

        /// <summary>
        /// Indicates whether the user can perform cancel/delay flight actions.
        /// </summary>
        public bool HasCancelDelayAccess
        {
            // Set from the filing service when online, or from the cached CancelDelayAccess column
            // when offline. HandleActionsCommandClick checks it again before navigating.
            get => _hasCancelDelayAccess;
            set
            {
                if (_hasCancelDelayAccess == value) return;
                _hasCancelDelayAccess = value;
                // Refresh the actions command binding
                RaisePropertyChanged("ActionsCommand");
                // ActionsCommand builds a new Command on every read, so the change notification
                // above makes the binding fetch a fresh one.
                RaisePropertyChanged("HasCancelDelayAccess");
            }
        }

        /// <summary>
        /// Gets the actions command. This command is on View side provide by BindingContext and Command 
        /// property   "<control property"="{Binding ActionsCommand}"
        /// </summary>
        public ICommand ActionsCommand => new Command(HandleActionsCommandClick);

        private ICommand _messagesCommand;

        /// <summary>
        /// The command reads Messages when it runs, not when it is built. Messages stays null until
        /// CreateMessagesButtonAsync runs, and until then a press returns early without doing
        /// anything.
        /// </summary>
        public ICommand MessagesCommand
        {
            get => _messagesCommand;

            set
            {
                if (Equals(_messagesCommand, value)) return;
                _messagesCommand = value;
                RaisePropertyChanged("MessagesCommand");
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Both the read and the write go through _synchro. The equality test runs before the lock
        /// is taken, and RaisePropertyChanged is called while the lock is still held.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (_synchro)
                {
                    return _isBusy;
                }
            }
            set
            {
                // HandleItemPressActionAsync returns at once while this is true.
                if (_isBusy == value) return;

                lock (_synchro)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        #endregion
        #region Private Fields
        /// <summary>
        /// Supplies the authentication check and the filing information that ShowCancelDelayAsync
        /// uses.
        /// </summary>
        private readonly IBrarafenFiling _CDfilingService;
        private readonly IDalServices _dalServices;
        private readonly IApiServices _apiServices;
        /// <summary>
        /// Built once in the constructor; each use calls CreateMapper on it to get a mapper.
        /// </summary>
        private readonly MapperConfiguration _configuration;
        #endregion

        #region Public Properties
        /// <summary>
        /// The row for the PdfDocType.Messages document. ShowCancelDelayAsync builds it only when
        /// cancel/delay access ends up true.
        /// </summary>
        public FlightDetialListItem Messages
        {
            get => _messages;
            set
            {
                if (Equals(_messages, value)) return;
                _messages = value;
                RaisePropertyChanged("Messages");
            }
        }

        /// <summary>
        /// Builds the Messages row the same way CreatelDetialListAsync builds its document rows.
        /// PdfDocType.Messages.ToString() gives the enum member name, so the title comes from the
        /// resource key "doc_title_Messages".
        /// </summary>
        public async Task CreateMessagesButtonAsync()
        {
            var doctype = PdfDocType.Messages;
            // Create a child lifetime scope for retrieve instance of the pdfRepository;
            await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
            {
                var pdfRepository = scope.Resolve<IPdfRepository>();
                // The returned flag chooses the icon: "redownload_doc.png" once the document is
                // stored locally, otherwise "icon_download.png".
                var (itemDownloaded, downloadDate) = await pdfRepository.CheckDocExists(doctype, FlightId);

                Messages = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository)
                {
                    Title = AppResource.ResourceManager.GetString("doc_title_" + doctype.ToString()),
                    Image1Path = Utils.ImageFolder + (itemDownloaded ? "redownload_doc.png" : "icon_download.png"),
                    DownloadDate = downloadDate,
                    ItemDownloaded = itemDownloaded,
                    DocType = doctype,
                    FlightId = FlightId
                };

            }
        }
        #endregion



        public FlightDetailsViewModel(IDalServices dalServices, IApiServices apiServices)
        {
            // Both handlers are async lambdas inside Command, so the command returns before the
            // handler finishes. Any exceptions are handled inside HandleItemPressActionAsync.
            MessagesCommand = new Command(async obj =>
            {
                await HandleItemPressActionAsync(Messages);
            });
            PressItemCommand = new Command(async obj =>
            {
                await HandleItemPressActionAsync(obj);
            });

            _dalServices = dalServices;
            _apiServices = apiServices;
            // The filing service is a shared instance returned by BrarafenRawSoap.GetInstance, not
            // resolved from the container.
            _CDfilingService = BrarafenRawSoap.GetInstance();
            // With ExactMatchNamingConvention, destination members are matched to source members
            // by their exact names.
            _configuration = new MapperConfiguration(cfg =>
            {
                cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                // provide all the Mapping Configuration
                cfg.CreateMap<AtcDto, Atc>();
                cfg.CreateMap<RoutePointDto, RoutePoint>();
                cfg.CreateMap<CrewDto, Crew>();
                // StoredFlightDto to Flight is the map that is called directly, in
                // ShowCancelDelayAsync and in the offline branch of GetFlightDetialAsync.
                cfg.CreateMap<StoredFlightDto, Flight>();
            });

        }

        /// <summary>
        /// Refreshes filing status, EOBT and cancel/delay access for a stored flight. The early
        /// returns below exit the whole method, so they also skip the Messages row at the end; an
        /// exception, by contrast, is logged and the Messages check still runs.
        /// </summary>
        public async Task ShowCancelDelayAsync(int flightId)
        {
            try
            {
                StoredFlightDto flightEntity = null;
                // Create a child lifetime scope
                await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
                {
                    // Resolve flight repository object
                    var _flightRepository = scope.Resolve<IFlightRepository>();

                    // Reads the locally stored flight. The filing service is only queried for a
                    // flight that is already stored.
                    flightEntity = await _flightRepository.GetFilghtDb(flightId);

                }

                if (flightEntity == null)
                {
                    return;
                }

                Guid gufi;
                // A missing or malformed Gufi ends as Guid.Empty. The all-zero GUID string also
                // parses to Guid.Empty, and all of these stop the method at the next check.
                if (Guid.TryParse(flightEntity.Gufi, out gufi))
                {
                }
                else
                {
                    gufi = Guid.Empty;
                }

                if (gufi == Guid.Empty)
                {
                    return;
                }

                // IsConnected is inherited from BaseViewModel and chooses between live filing data
                // and the cached access flag.
                if (IsConnected)
                {
                    // Access is assigned before the filing information is fetched, so the Actions
                    // binding is already refreshed even if the fetch then returns null.
                    HasCancelDelayAccess = await _CDfilingService.IsAuthenticated();

                    // When this is null, nothing is written to Realm and the display below falls
                    // back to the stored row's EOBT and status.
                    var filInfo = await _CDfilingService.RetrieveFlightPlanFilingInformation(gufi);
                    if (filInfo != null)
                    {
                        string filingStatus = string.Empty;
                        // Without access the status string stays empty. The stored FilingStatus is
                        // then cleared and the label shows plain "Filing".
                        if (HasCancelDelayAccess)
                        {
                            filingStatus = HasCancelDelayAccess ? filInfo.FilingStatus.ToString("F") : string.Empty;     // "F" for "Flags"
                        }

                        // Inside one Realm write transaction, the stored flight is mapped to a
                        // Flight entity, its filing fields are overwritten, and it is added with
                        // update: true. Realm then replaces any existing object that has the same
                        // primary key instead of adding a duplicate.
                        using (var realm = RealmProvider.Create())
                        {
                            realm.Write(() =>
                            {
                                var newEntity = _configuration.CreateMapper().Map<StoredFlightDto, Flight>(flightEntity);
                                newEntity.Gufi = filInfo.Gufi.ToString();
                                // Stored as 1 or 0 so the offline branch below can restore
                                // HasCancelDelayAccess from it.
                                newEntity.CancelDelayAccess = HasCancelDelayAccess ? 1 : 0;
                                newEntity.FilingStatus = filingStatus;
                                newEntity.EOBT = filInfo.EstimatedOffBlockTime;

                                newEntity.IsCancelled = filInfo.IsCancelled;
                                newEntity.IsDelayed = filInfo.IsDelayed;
                                realm.Add(newEntity, update: true);

                            });
                        }

                        // The row shown below carries the filing data just written.
                        flightEntity.FilingStatus = filingStatus;
                        flightEntity.EOBT = filInfo.EstimatedOffBlockTime;
                        flightEntity.IsCancelled = filInfo.IsCancelled;
                        flightEntity.IsDelayed = filInfo.IsDelayed;
                    }
                }
                else
                {
                    // Offline, the last access value saved by an online call is used; a flight
                    // never refreshed online holds whatever CancelDelayAccess it was stored with.
                    HasCancelDelayAccess = flightEntity.CancelDelayAccess == 1;
                }


                // Online these are the filInfo values written to Realm above; offline they are
                // the cached row.
                EOBT = flightEntity.EOBT.DateTime;
                // Example: an empty or whitespace status gives "Filing", and a status "X" gives
                // "Filing (X)".
                FilingStatus = string.IsNullOrWhiteSpace(flightEntity.FilingStatus) ? "Filing" : $"Filing ({flightEntity.FilingStatus})";
                // This dereferences FlightDetial, so GetFlightDetialAsync must have set it first.
                // If it is null, the exception is logged by the catch below and the rest of the
                // refresh is skipped.
                string depTemp = FlightDetial.Airports4ShowDep;
                string dstTemp = FlightDetial.Airports4ShowDst;
                // The replacement FlightDto is built from the updated stored row. The departure
                // and destination names saved just above are then copied onto it.
                FlightDetial = await ConvertorHelper.FlightDtoConvertorAsync(_configuration.CreateMapper().Map<StoredFlightDto, Flight>(flightEntity));
                FlightDetial.Airports4ShowDep = depTemp;
                FlightDetial.Airports4ShowDst = dstTemp;
            }
            catch (Exception ex)
            {
                // Errors are only logged. HasCancelDelayAccess may already have been set before
                // the failure, so the check below can still create the Messages row.
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
            }

            if (HasCancelDelayAccess)
            {
                await CreateMessagesButtonAsync();
            }
        }

        #region Private Helpers
        /// <summary>
        /// Handle Press item action command.
        /// </summary>
        /// <param name="obj">Object.</param>
        private async Task HandleItemPressActionAsync(object obj)
        {
            // While IsBusy is true, every row press is ignored.
            if (IsBusy) return;
            try
            {
                //currentItem is the item that was passed to the command as tyhe CommandParameter

                var currentItem = obj as FlightDetialListItem;
                if (currentItem == null)
                    return;

                // Routing depends on the row title matching the localized strings used in
                // CreatelDetialListAsync. Rows whose titles match none of the three fall through
                // to the document branch.
                if (currentItem.Title.Equals(Resource.route_map))
                {
                    if (FlightDetial == null)
                        return;
                    // On tablets, the map is shown inside the current tablet page, and the
                    // highlight moves from the previously selected row to this one. Phones
                    // navigate to a separate page instead.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        NavigateToTabletViews(false);

                        // _lastItemSelected tracks the single highlighted row so it can be cleared
                        // when another one is chosen.
                        if (_lastItemSelected != null)
                            _lastItemSelected.IsSelected = false;
                        currentItem.IsSelected = true;
                        _lastItemSelected = currentItem;
                    }
                    else
                        await App.NavigationService.NavigateAsync("FlightMapPage", FlightDetial, true);

                }
                else if (currentItem.Title.Equals(Resource.flight_summary))
                {
                    if (FlightDetial == null)
                        return;

                    // Same handling as the route map, except NavigateToTabletViews(true) shows the
                    // summary.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        NavigateToTabletViews(true);
                        if (_lastItemSelected != null)
                            _lastItemSelected.IsSelected = false;
                        currentItem.IsSelected = true;
                        _lastItemSelected = currentItem;

                    }
                    else
                        await App.NavigationService.NavigateAsync("FlightSummaryPage", FlightDetial, true);
                }
                else if (currentItem.Title.Equals(Resource.upload_to))
                {
                    if (FlightDetial == null)
                        return;

                    // The connected apps are copied into a new list so the test-mode entry can be
                    // added without touching the list ConnectedAppsHelper returned.
                    List<string> thirdpartyApps = new List<string>();
                    List<String> connectedApps = await ConnectedAppsHelper.GetAll();
                    thirdpartyApps.AddRange(connectedApps);
                    if (UrlSelectorService.IsTestMode)
                    {
                        thirdpartyApps.Add("Guru2 fpi");
                    }
                    // With no apps configured, the user is pointed to Settings and nothing is
                    // launched.
                    if (!thirdpartyApps.Any())
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Applications", "Please choose connected applications in the Settings menu", "Ok");
                    }
                    else
                    {

                        // The action sheet returns the chosen label or the cancel text. Cancel, or
                        // any label not in the switch, leaves uri empty and nothing is opened.
                        var choice = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Choose provider", "Cancel", null, thirdpartyApps.ToArray());
                        var uriProvider = new ThirdPartyUriProvider();
                        var uri = string.Empty;
                        // Each supported label maps to a URI builder. The Guru2 entries share one
                        // builder and differ only in the key passed to it, for example "Guru2
                        // Business" passes "guru2-business".
                        switch (choice)
                        {
                            case "Garmin Pilot™":
                                uri = uriProvider.GetGarminPilotUri(FlightDetial);
                                break;
                            case "Lido mPilot™":
                                uri = uriProvider.GetLidoMPilottUri(FlightDetial);
                                break;
                            case "TailLog®":
                                uri = uriProvider.GetTailLogUri(FlightDetial);
                                break;
                            case "ASAP STAR":
                                // This builder is called without the flight, unlike the other
                                // cases.
                                uri = uriProvider.GetAddStarURi();
                                break;
                            case "Guru2 fpi":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-fpi");
                                break;
                            case "Guru2 Business":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-business");
                                break;
                            case "Guru2 Regional":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-regional");
                                break;
                            case "Guru2 A3xx":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-a3xx");
                                break;
                            case "Guru2 PC-X":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-pc-x");
                                break;
                            case "Guru2 B7x7-MD":
                                uri = uriProvider.GetGuru2URi(FlightDetial, "guru2-b7x7-md");
                                break;
                        }

                        if (uri != string.Empty)
                        {
                            // If the target app cannot handle the URI, the user is told to install
                            // the app named in the choice.
                            if (await Launcher.CanOpenAsync(uri))
                            {
                                await Launcher.OpenAsync(uri);
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert($"{choice} not installed", $"{choice} is not installed on the device. Please install {choice} from store.", "Ok");
                            }
                        }
                    }

                }
                else
                {
                    // Only document rows carry a DocType. A row without one, other than the three
                    // handled above, does nothing.
                    if (currentItem.DocType == null)
                        return;

                    var storedPath = string.Empty;
                    // Create a child lifetime scope
                    await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
                    {
                        // Reslove PDF repository object
                        var _pdfRepository = scope.Resolve<IPdfRepository>();

                        // The repository lookup is made in a child scope that is disposed before
                        // the PDF is opened; only the returned path is kept.
                        storedPath = await _pdfRepository.GetStoredPdfPath(currentItem.FlightId, (PdfDocType)currentItem.DocType);

                    }

                    // An empty path means no stored file, and the press does nothing here.
                    if (!string.IsNullOrEmpty(storedPath))
                    {

                        try
                        {

                            var FileHelper = DependencyService.Get<ISaveAndLoad>();
                            // The stored path goes through ISaveAndLoad.AppPath and is handed to
                            // NavigationToViewPdf, which the view assigns. If nothing is assigned,
                            // the ?. skips the call.
                            NavigationToViewPdf?.Invoke(FileHelper.AppPath(storedPath));
                        }
                        catch (Exception ex)
                        {
                            GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
                            // This inner catch also shows the error to the user, while the outer
                            // catch only logs it.
                            ToastUtils.ShowTemporayMessage(ToastType.Error, "Error open file. " + ex.Message);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
            }
        }

        /// <summary>
        /// Navigates to tablet views.
        /// </summary>
        /// <param name="isSummary">If set to <c>true</c> is summary.</param>
        private void NavigateToTabletViews(bool isSummary)
        {
            // Acts only when the main page is a NavigationPage showing MasterDetialMainPage, whose
            // detail is a NavigationPage showing TabletMainPage. For any other page layout, the
            // call does nothing.
            if (Xamarin.Forms.Application.Current.MainPage is NavigationPage currentNavPage && currentNavPage.CurrentPage is MasterDetialMainPage master)
            {
                // Default tablets views
                master.IsPresented = false;
                if (master.Detail is NavigationPage detailNavPage && detailNavPage.CurrentPage is TabletMainPage tabletPage)
                { 
                    // The page update is posted to the main thread, so it runs after this method
                    // has returned.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        tabletPage.ShowMapOrSummary(FlightDetial, isSummary);
                    });
                    
                }
            }
        }

        /// <summary>
        /// Automatically select the mid panel.
        /// </summary>
        /// <remarks>call it inside FlightDetialAcync function.</remarks>
        private void AutoSelectMidPanel()
        {
            // Marks the route map row as selected in the list, then shows the map (isSummary
            // false) in the tablet page, matching a press on that row.
            var routeMap = MyItems.FirstOrDefault(x => x.Title == Resource.route_map);
            if (routeMap != null)
            {
                routeMap.IsSelected = true;
            }
               
            // The posted action runs later on the main thread, so it needs its own try/catch; an
            // exception there would not reach any caller's catch.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Xamarin.Forms.Application.Current.MainPage is NavigationPage currentNavPage && currentNavPage.CurrentPage is MasterDetialMainPage master)
                    {
                        // Default tablets views
                        master.IsPresented = false;
                        if (master.Detail is NavigationPage detailNavPage && detailNavPage.CurrentPage is TabletMainPage tabletPage)
                        {
                           tabletPage.ShowMapOrSummary(FlightDetial, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(e);
                }
            });
        }
        #endregion Private Helpers

        /// <summary>
        /// The order matters: the rows are built first, then GetFlightDetialAsync sets FlightDetial
        /// and its airport names, then ShowCancelDelayAsync reads those names and replaces
        /// FlightDetial.
        /// </summary>
        public async Task SetUserIdAsync(int flightId)
        {
            FlightId = flightId;
            await CreatelDetialListAsync(FlightId);
            await GetFlightDetialAsync(FlightId);
            await ShowCancelDelayAsync(FlightId);

        }

        private void HandleMessageCommandClick(object obj)
        {
            // RunAsync starts the navigation without it being awaited, so this handler returns
            // before the page opens. Each call creates its own JoinableTaskContext.
            new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () =>
            {
                await App.NavigationService.NavigateAsync("FilingMessagesPage", true);
            });
        }
        /// <summary>
        /// Two guards run before navigation: no connection shows a warning, and missing access
        /// shows an error and logs an exception. Only when both pass is the actions page opened
        /// with FlightId as its parameter.
        /// </summary>
        private void HandleActionsCommandClick(object obj)
        {
            if (!IsConnected)
            {
                ToastUtils.ShowTemporayMessage(ToastType.Warning, "Internet is required to perform actions", 3000);
                return;
            }

            if (!HasCancelDelayAccess)
            {
                ToastUtils.ShowTemporayMessage(ToastType.Error, "Error! Cancel/Delay access Denied!", 3000);
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(new Exception("Cancel/Delay Actions button was pressed while HasCancelDelayAccess = false. (UI should be hidden)"));
                return;
            }

            new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () =>
            {
                await App.NavigationService.NavigateAsync("FilingActionsPage", FlightId, true);
            });
        }
        private async Task<(Option<Flight> flightEntityOption, Option<AltAirports>)> GetFlightDtoIsConnectAsync(int flightId)
        {
            // Starts as (None, None) and stays that way unless the response is present and reports
            // success.
            var result = (Prelude<Flight>.None(), Prelude<AltAirports>.None());

            FlightResponseEnvelope flightResponseEnvelope = await _apiServices.GetFlight(await CreateFlightRequestAsync(flightId));
            // A null at any level of the response envelope gives null here and therefore None.
            var getFlightResult = flightResponseEnvelope?.Body?.GetFlightResponse?.GetFlightResult;
            var getFlightResultOption = getFlightResult == null ? Prelude<GetFlightResult>.None() : Prelude<GetFlightResult>.Some(getFlightResult);

            getFlightResultOption.IfSome(gfrSucces =>
            {
                // A result that exists but has no Responce, or whose Responce.Succeed is false, is
                // treated the same as no result.
                var gfrOption = (gfrSucces != null && gfrSucces.Responce != null && gfrSucces.Responce.Succeed) ? Prelude<GetFlightResult>.Some(gfrSucces) : Prelude<GetFlightResult>.None();

                return gfrOption.IfSome(_ =>
                {
                    var altAirports = gfrSucces.Airports;
                    var flightEntity = ConvertorHelper.FlightConvertor(gfrSucces);
                    // result is captured by the closure and reassigned here. The lambdas are
                    // synchronous, so the assignment is done before the method returns result.
                    result = (flightEntity != null ? Prelude<Flight>.Some(flightEntity) : Prelude<Flight>.None(),
                       altAirports != null ? Prelude<AltAirports>.Some(altAirports) : Prelude<AltAirports>.None());

                    return result;
                });
            });

            return result;
        }


        private bool _headerVisibility;

        public bool HeaderVisibility
        {
            get => _headerVisibility;
            set
            {
                if (_headerVisibility == value) return;
                _headerVisibility = value;
                RaisePropertyChanged("HeaderVisibility");
            }
        }

        /// <summary>
        /// FillAirPortDetailsAsync changes Airports4ShowDep and Airports4ShowDst on this object in
        /// place, which raises no change for FlightDetial itself.
        /// </summary>
        public FlightDto FlightDetial
        {
            get => _flightDetial;
            set
            {
                if (Equals(_flightDetial, value)) return;
                _flightDetial = value;
                RaisePropertyChanged("FlightDetial");
            }
        }

        /// <summary>
        /// Get Flight detial from web service.
        /// </summary>
        /// <param name="flightId"></param>
        private async Task GetFlightDetialAsync(int flightId)
        {
            // Filled only from the online flight response. Offline it stays null and is replaced
            // by an empty AltAirports further down.
            AltAirports airports = null;

            // Create a child lifetime scope
            await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
            {
                // Reslove Flight repository object
                var _flightRepository = scope.Resolve<IFlightRepository>();
                //Handle getting flight detial here
                try
                {

                    if (IsConnected)
                    {
                        Flight flightEntity = null;
                        // On success, FlightDetial is built from the returned entity, and the same
                        // entity is saved through the flight repository.
                        var (flightEntityOption, airportsOption) = await GetFlightDtoIsConnectAsync(flightId);
                        flightEntityOption.Some(x => flightEntity = x)
                            .None(defFlight => flightEntity = defFlight);

                        airportsOption.Some(x => airports = x).None(defAirPorts => airports = defAirPorts);

                        FlightDetial = await ConvertorHelper.FlightDtoConvertorAsync(flightEntity);
                        await _flightRepository.InsertOrUpdateFlight(flightEntity);

                    }
                    else
                    {

                        // Set inside the None branch so the method stops after navigating back,
                        // instead of going on to look up airports.
                        bool flightMissing = false;

                        var flightDto = await _flightRepository.GetFilghtDb(flightId);

                        // The outer await finishes the Some branch first, then NoneAsync runs only
                        // if no stored flight was found.
                        await (await (flightDto != null ?
                                Prelude<StoredFlightDto>.Some(flightDto) :
                                Prelude<StoredFlightDto>.None())
                            .SomeAsync(async storedFlightDto =>
                            {
                                // Offline, the stored DTO is mapped to a Flight and converted the
                                // same way as the online entity.
                                FlightDetial = await ConvertorHelper.FlightDtoConvertorAsync(_configuration.CreateMapper().Map<StoredFlightDto, Flight>(storedFlightDto));
                            }))
                            .NoneAsync(async _ =>
                            {
                                // With no stored copy, the user sees an error and the page is
                                // closed.
                                ToastUtils.ShowTemporayMessage(ToastType.Error, "Cant load flight");
                                await App.NavigationService.GoBack();
                                flightMissing = true;
                            });
                        if (flightMissing)
                        {
                            return;
                        }
                    }

                    // Airport names are only looked up once FlightDetial exists.
                    await (FlightDetial != null ? Prelude<bool>.Some(true) : Prelude<bool>.None())
                         .IfSomeAsync(async a =>
                         {
                             if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        AutoSelectMidPanel();
                    }

                             // Set to true when FillAirPortDetailsAsync reports failure, and
                             // passed to IterAsync as its third argument.
                             bool breakCondition = false;

                             // An empty AltAirports stands in when none came from the web service.
                             if (airports == null)
                             {
                                 // Handle default dir value provided 
                                 airports = new AltAirports();
                             }

                             // Resolved from the same child scope as the flight repository, which
                             // stays alive until this method finishes.
                             var airportRepository = scope.Resolve<IAirportRepository>();

                             // Index i is 0 for Dep and 1 for Dest; FillAirPortDetailsAsync uses
                             // it to choose which display name to set.
                             await new[] { FlightDetial.Dep, FlightDetial.Dest }
                                .IterAsync(async (i, icao) =>
                                {

                                    // An empty or null ICAO code skips the lookup for that end of
                                    // the route.
                                    await (!string.IsNullOrEmpty(icao) ?
                                                    Prelude<string>.Some(icao) :
                                                    Prelude<string>.None())
                                                    .IfSomeAsync(async _ =>
                                                    {
                                                        var result = await FillAirPortDetailsAsync(i, icao, airports, airportRepository);

                                        breakCondition = !result;
                                                        return result;
                                                    });

                                    return;
                                },
                                () => breakCondition);

                             return true;
                         });

                }
                catch (Exception ex)
                {
                    GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
                }


            }
            return;

        }


        /// <summary>
        /// Fills one display name, trying sources in order: the local airport store, then the
        /// airport web service (whose result is also saved locally), then the flight's alternate
        /// airports. Returns false only when all three come up empty, after showing a toast.
        /// </summary>
        private async Task<bool> FillAirPortDetailsAsync(int i, string icao, AltAirports airports, IAirportRepository airportRepository)
        {

            var result = true;
            var airportDto = await airportRepository.GetAirportDb(icao);

            await (airportDto != null ?
                                Prelude<AirportDto>.Some(airportDto) :
                                Prelude<AirportDto>.None())
                               .Some(storedDto =>
                                {
                                    var airportName = string.Empty;

                                    // Adjust airport Name for UWP bug
                                    if (Device.RuntimePlatform == "UWP")
                                    {
                                        airportName = Environment.NewLine;
                                    }

                                    // A space is added after each "/", plus a line break on UWP.
                                    // Example: "North/South" becomes "North/ South" elsewhere, and
                                    // on UWP it gets a line break after "/ ".
                                    airportName = (storedDto.Name ?? string.Empty).Replace("/", "/ " + airportName);

                                    (i == 0 ? Prelude<bool>.Some(true) : Prelude<bool>.None())
                                        .Some(a =>
                                        { FlightDetial.Airports4ShowDep = airportName; })
                                        .None(a =>
                                        { FlightDetial.Airports4ShowDst = airportName; });
                                })
                                .NoneAsync(async defaultDto =>
                                {
                                    // Runs only when the web service returned a result. The name
                                    // is formatted the same way as the stored-airport branch.
                                    Func<GetAirportResult, Task> wsResult = async airportResult =>
                                    {
                                        var airportName = string.Empty;

                                        var airportEntity = ConvertorHelper.AirportConvertor(airportResult);
                            // Saving the airport here means the next lookup for this ICAO is
                            // answered from the local store.
                            await airportRepository.InsertOrUpdateAirport(airportEntity);

                                        airportDto = ConvertorHelper.AirportDtoConvertor(airportResult);
                                        // Adjust airport Name for UWP bug
                                        if (Device.RuntimePlatform == "UWP")
                                        {
                                            airportName = Environment.NewLine;
                                        }

                                        airportName = (airportDto.Name ?? string.Empty).Replace("/", "/ " + airportName);

                                        (i == 0 ? Prelude<bool>.Some(true) : Prelude<bool>.None())
                                            .Some(a =>
                                            { FlightDetial.Airports4ShowDep = airportName; })
                                            .None(a =>
                                            { FlightDetial.Airports4ShowDst = airportName; });
                                    };

                                    // The session id comes from app settings, with an empty string
                                    // if none is stored.
                                    var airportRequest = new GetAirportRequest
                                    {
                                        SessionID = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, String.Empty),
                                        ICAO = icao
                                    };
                                    var airportResponseEnvelope = await _apiServices.GetAirport<AirportDetialResponseEnvelope>(airportRequest);
                                    var getAirportResult = airportResponseEnvelope?.Body?.GetAirportResponse?.GetAirportResult;

                                    (await (getAirportResult != null ? Prelude<GetAirportResult>.Some(getAirportResult) : Prelude<GetAirportResult>.None())
                                                 .SomeAsync(wsResult))
                                                    .None(_ =>
                                                    {
                                                        // The last fallback uses the alternate airport list
                                                        // from the flight response, matched by an exact ICAO
                                                        // comparison. Its name is used as is, without the
                                                        // "/" formatting.
                                                        var airportSelected = airports.AltAirport.FirstOrDefault(a => a.Icao == icao);

                                                        (airportSelected != null ? Prelude<AltAirport>.Some(airportSelected) : Prelude<AltAirport>.None())
                                                        .Some(selectedAirport =>
                                                        {
                                                            (i == 0 ? Prelude<bool>.Some(true) : Prelude<bool>.None())
                                                                .Some(a =>
                                                                { FlightDetial.Airports4ShowDep = selectedAirport.Name ?? string.Empty; })
                                                                .None(a =>
                                                                { FlightDetial.Airports4ShowDst = selectedAirport.Name ?? string.Empty; });
                                                        })
                                                        .None(a =>
                                                        {
                                                            // Reached only when the code is not stored locally,
                                                            // not returned by the web service, and not in the
                                                            // alternate list.
                                                            ToastUtils.ShowTemporayMessage(ToastType.Error, $"Error receive Airport data for '{icao}'");
                                                            result = false;
                                                        });
                                                    });
                                });

            // True unless every source failed for this ICAO.
            return result;
        }

        private async Task<FlightRequest> CreateFlightRequestAsync(int passedItemId)
        {
            // Returns null when the session check and refresh do not succeed.
            if (!await _apiServices.CheckSessionAndRefreshIfRequired())
                return null;

            // The session id is read after the check above, so it is the refreshed one. The false
            // flags ask the service to leave out messages, METAR, NOTAMs and TAF.
            return new FlightRequest
            {
                SessionID = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, String.Empty),
                FlightID = passedItemId,
                Messages = false,
                Metar = false,
                Notams = false,
                Taf = false
            };
        }

        /// <summary>
        /// The rows come in a fixed order: route map, flight summary, one row per entry in
        /// AppConstants.DocsOrder, and upload last.
        /// </summary>
        private async Task CreatelDetialListAsync(int passedItemId)
        {
            try
            {
                var items = new List<FlightDetialListItem>();

                // Create a child lifetime scope
                await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
                {
                    // Reslove PDF repository object
                    var pdfRepository = scope.Resolve<IPdfRepository>();

                    // The map and summary rows share one icon and have no DocType, so
                    // HandleItemPressActionAsync can only tell them apart by title.
                    var mapItem = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository) { Title = Resource.route_map, Image1Path = Utils.ImageFolder + "route_map_icon.png", ItemDownloaded = false };
                    var flightSummaryItem = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository) { Title = Resource.flight_summary, Image1Path = Utils.ImageFolder + "route_map_icon.png", ItemDownloaded = false };

                    items.Add(mapItem);
                    items.Add(flightSummaryItem);

                    foreach (PdfDocType itemDocType in AppConstants.DocsOrder)
                    {

                        // Each document type is checked on its own; the result sets its icon,
                        // download date and, for two types, a shorter title.
                        var (itemDownloaded, downloadDate) = await pdfRepository.CheckDocExists(itemDocType, passedItemId);

                        var flightDetial = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository)
                        {
                            Title = AppResource.ResourceManager.GetString("doc_title_" + itemDocType.ToString()),
                            Image1Path = Utils.ImageFolder + (itemDownloaded ? "redownload_doc.png" : "icon_download.png"),
                            DownloadDate = downloadDate,
                            ItemDownloaded = itemDownloaded,
                            DocType = itemDocType,
                            FlightId = passedItemId
                        };
                        // Uploaded and combined documents switch to a short title once downloaded.
                        // Every other type keeps its resource title.
                        flightDetial.Title = itemDocType switch
                        {
                            PdfDocType.UploadedDocs => itemDownloaded ? AppResource.doc_title_UploadedDocumentsShort : AppResource.doc_title_UploadedDocuments,
                            PdfDocType.CombinedDocs => itemDownloaded ? AppResource.doc_title_CombineDocumentsShort : AppResource.doc_title_CombineDocuments,
                            _ => flightDetial.Title,
                        };

                        items.Add(flightDetial);
                    }

                    var uploadItem = new FlightDetialListItem(_dalServices, _apiServices, pdfRepository) { Title = Resource.upload_to, Image1Path = Utils.ImageFolder + "icon_uplaod_to.png", ItemDownloaded = false };
                    items.Add(uploadItem);

                    // The list is published with a single assignment at the end. If an exception
                    // is thrown earlier, MyItems keeps its previous value, which starts as an
                    // empty list.
                    MyItems = items;

                }

            }
            catch (Exception ex)
            {
                GALRANIA.Core.Common.HelperClasses.Utils.TrackErrorWithAdditionalParam(ex);
            }

        }

        /// <summary>
        /// Assigned by the view. HandleItemPressActionAsync invokes it with the path of the stored
        /// PDF to display.
        /// </summary>
        public System.Action<string> NavigationToViewPdf;
        #region Private Fields
        private ICommand _pressItemCommand;
        private bool _isBusy;
        private FlightDetialListItem _messages;
        /// <summary>
        /// The row highlighted by the last tablet map or summary press; it is cleared when another
        /// such row is pressed.
        /// </summary>
        private FlightDetialListItem _lastItemSelected;
        private FlightDto _flightDetial;
        #endregion
    }
}
