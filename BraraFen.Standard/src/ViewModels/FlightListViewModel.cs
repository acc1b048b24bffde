/*
 * Loads, filters, searches and selects flights for a flight list screen. Online, UpdateListAsync
 * asks the server for flights changed since the stored retrieval time and merges filing
 * information into them. It then stores them, rebuilds FlightListSource from the filter settings
 * and narrows it by SearchString into FlightListItems. Offline, it only rebuilds from stored data.
 * The static LastItemSelected carries the selection across rebuilds, which HandleItemSelected
 * turns into phone navigation or a tablet detail update. Airport full names come from the local
 * repository, and unknown codes are fetched in one server request. The _searchLock counter and
 * busy flags stop searches and filter resets from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Models.ResponseModels;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.BrarafenFiling;
using System.Runtime.CompilerServices;
using GALRANIA.Core.Common.Setting;
using System.Windows.Input;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Services.Interfaces;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Models;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;
using BraraFen.Standard.Controls;
using BraraFen.Standard.Convertors;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.Views;
using AnyClone;
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using Microsoft.VisualStudio.Threading;
using FlightListItem = GALRANIA.Core.Entities.FlightListItem;
using Airport = GALRANIA.Core.Models.ResponseModels.Airport;

namespace BraraFen.Standard.ViewModels
{
    /// <summary>
    /// Bindable state for the flight list, with the commands and update routines that keep it in
    /// step with the server, the local store and the filter settings.
    /// </summary>
    public class FlightListViewModel : BaseViewModel
    {
        private readonly IApiServices _apiServices;
        public readonly IFilterSettings _filterSettings;
        private readonly IBrarafenFiling cdFilingService;
        private readonly IAirportRepository airportRepository;
        public readonly IFlightListItemRepository flightListItemRepository;
        private StackLayoutFlightList _stackLayoutFlightList;

        private string _searchString;
        private Thickness _safeAreaInsets;
        private CustomNavBarPhone _customNavBar;
        private bool _isBusyUpdateList;
        /// <summary>
        /// Lock object used by IsBusyUpdateList around reads and writes of _isBusyUpdateList.
        /// </summary>
        private readonly object _synchro;
        /// <summary>
        /// Zero when no search is running; SearchFlightsAsync raises it to one for the length of a
        /// search and lowers it again in its finally block.
        /// </summary>
        private long _searchLock;

        /// <summary>
        /// Static, so the selection outlives a list rebuild or a new view model; SelectLastFlight
        /// and HandleItemSelected find the matching flight in a new list by ID.
        /// </summary>
        public static FlightListItemDto LastItemSelected;

        public bool ForceNoBusy;

        public FlightListViewModel(IApiServices apiServices,
                                   ICrewRepository crewRepository,
                                   IDalServices dalServices,
                                   IFilterSettings filterSettings,
                                   IFlightListItemRepository flightListItemRepository,
                                   IAirportRepository airportRepository)
        {
            _apiServices = apiServices;
            _synchro = new object();
            _filterSettings = filterSettings;
            this.airportRepository = airportRepository;
            this.flightListItemRepository = flightListItemRepository;
            // The filing service comes from the shared instance rather than from the constructor
            // parameters; AddETDsAsync is its only user here.
            cdFilingService = BrarafenRawSoap.GetInstance();
        }

        public StackLayoutFlightList CurrentStackLayoutFlightList
        {
            get => _stackLayoutFlightList;
            set
            {
                if (Equals(_stackLayoutFlightList, value))
                {
                    return;
                }

                _stackLayoutFlightList = value;
                RaisePropertyChanged();
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (string.Equals(_searchString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchString = value;
                RaisePropertyChanged();
                // The search changes the bound list and busy flag, so it runs on the main thread
                // after this keystroke; it is dropped if a search is still running.
                Device.BeginInvokeOnMainThread(async () => { await SearchFlightsAsync(value); });
            }
        }

        public Thickness SafeAreaInsets
        {
            get => _safeAreaInsets;
            set
            {
                if (_safeAreaInsets == value)
                {
                    return;
                }

                _safeAreaInsets = value;
                RaisePropertyChanged();
            }
        }

        public CustomNavBarPhone CustomNavBar
        {
            get => _customNavBar;
            set
            {
                if (Equals(_customNavBar, value))
                {
                    return;
                }

                _customNavBar = value;
                // BackToDefault hands out a new Command on each get, so it is re-raised here for
                // bindings to pick up one whose CanExecute sees the current state.
                RaisePropertyChanged(nameof(BackToDefault));
                RaisePropertyChanged();
            }
        }

        public bool IsBusyUpdateList
        {
            get
            {
                lock (_synchro)
                {
                    return _isBusyUpdateList;
                }
            }
            set
            {
                if (_isBusyUpdateList == value)
                {
                    return;
                }

                lock (_synchro)
                {
                    _isBusyUpdateList = value;
                    // Re-raising BackToDefault lets bound buttons re-query CanExecute, which is
                    // false while the list is updating.
                    RaisePropertyChanged(nameof(BackToDefault));
                    RaisePropertyChanged();
                }
            }
        }

        public double MediumFontSize => Device.GetNamedSize(NamedSize.Caption, typeof(Label));

        /// <summary>
        /// A new Command is built on every read; its CanExecute blocks the reset while
        /// IsBusyUpdateList is true.
        /// </summary>
        public ICommand BackToDefault =>
            new Command(HandleBackToDefault, obj => !IsBusyUpdateList);

        /// <summary>
        /// Resets the filter and reloads the list. The busy check and both flags being set before
        /// any await make a second tap return early. The work is started with RunAsync and not
        /// awaited, so the handler returns at once. The finally block clears both flags even when
        /// clearing or loading throws.
        /// </summary>
        private void HandleBackToDefault(object obj)
        {
            if (IsBusyUpdateList)
            {
                return;
            }

            FlightListBusy = IsBusyUpdateList = true;
            if (CustomNavBar != null)
            {
                CustomNavBar.IsFilterActive = false;
            }

            // A JoinableTaskContext built with no arguments treats the current thread as its main
            // thread, so this must run on the UI thread for the later switch back to work.
            JoinableTaskFactory jtf = new JoinableTaskFactory(new JoinableTaskContext());
            jtf.RunAsync(async () =>
            {
                try
                {
                    await _filterSettings.ClearFilter();
                    await UpdateListAsync(false);

                    // The nav bar and the bound panel flag are touched only after returning to the
                    // main thread, because UpdateListAsync may finish on another thread.
                    await jtf.SwitchToMainThreadAsync();

                    if (CustomNavBar != null)
                    {
                        CustomNavBar.IsFilterActive = true;
                    }
                    // The panel shows only if the filter still holds values after the clear.
                    FilterPanelVisibilty = _filterSettings.IsFilterNotEmpty();
                }
                finally
                {
                    FlightListBusy = IsBusyUpdateList = false;
                }
            });
        }

        /// <summary>
        /// Selects a flight and shows its details. On a phone nothing happens while the list is
        /// updating, and nothing happens on any device when the list is null or empty. The argument
        /// is resolved to the instance with the same ID in the current FlightListItems. A null or
        /// non-flight argument picks the first flight. A LastItemSelected kept from an older list
        /// therefore maps to its copy in the new one, or to null if that ID is gone.
        /// </summary>
        public void HandleItemSelected(object obj, TabletMainPage tabletMainPage = null)
        {
            if (Device.Idiom == TargetIdiom.Phone && IsBusyUpdateList || FlightListItems == null ||
                !FlightListItems.Any())
            {
                return;
            }

            FlightListItemDto item = obj as FlightListItemDto;
            item = item == null
                ? FlightListItems.FirstOrDefault()
                : FlightListItems.FirstOrDefault(x => x.ID == item.ID);

            // Only a different previous object is unmarked, so selecting the same flight twice
            // keeps its highlight.
            if (LastItemSelected != null && LastItemSelected != item)
            {
                LastItemSelected.IsSelected = false;
            }

            LastItemSelected = item;

            if (item != null)
            {
                item.IsSelected = true;
            }

            // Phones navigate to a details page with the flight; the rest of the method handles
            // the tablet layout.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () =>
                {
                    await App.NavigationService.NavigateAsync("FlightDetialsMain", item, true);
                });
                return;
            }

            // The tablet update runs only when the main page is a NavigationPage currently showing
            // a MasterDetialMainPage; closing the flyout reveals the detail area.
            if (Application.Current.MainPage is NavigationPage navigationPage &&
                navigationPage.CurrentPage is MasterDetialMainPage masterDetialMainPage)
            {
                masterDetialMainPage.IsPresented = false;
                // With no flight resolved, ID 0 is passed on.
                int id = item?.ID ?? 0;
                if (masterDetialMainPage.Detail is NavigationPage navigationPageTemp
                    && navigationPageTemp.CurrentPage is TabletMainPage tabletMainPageTemp)
                {
                    // if user tap on Flight from FlightList and it is on the FilghtDetails page now.
                    tabletMainPageTemp.SetItem(id);
                    return;
                }

                tabletMainPage?.SetItem(id); // if user tap on Flight from FlightList
            }
        }

        private bool _flightListBusy;

        /// <summary>
        /// Drives the activity indicator for searches and filter resets; it is kept apart from
        /// IsBusyUpdateList, which guards selection and the reset command.
        /// </summary>
        public bool FlightListBusy
        {
            get => _flightListBusy;
            set
            {
                if (_flightListBusy == value)
                {
                    return;
                }

                _flightListBusy = value;
                RaisePropertyChanged();
            }
        }

        private bool _filterPanelVisibilty;
        public bool FilterPanelVisibilty
        {
            get => _filterPanelVisibilty;
            set
            {
                if (_filterPanelVisibilty == value)
                {
                    return;
                }

                _filterPanelVisibilty = value;
                RaisePropertyChanged();
            }
        }

        private List<FlightListItemDto> _flightListItems;
        /// <summary>
        /// The list actually shown, meaning FlightListSource narrowed by the search text. It is
        /// replaced as a whole rather than edited, and the reference check raises a change for each
        /// new list.
        /// </summary>
        public List<FlightListItemDto> FlightListItems
        {
            get => _flightListItems;
            set
            {
                if (Equals(FlightListItems, value))
                {
                    return;
                }

                _flightListItems = value;
                RaisePropertyChanged();
            }
        }

        private List<FlightListItemDto> _flightListSource;
        /// <summary>
        /// The filtered list before the search text is applied; every search starts again from it.
        /// </summary>
        public List<FlightListItemDto> FlightListSource
        {
            get => _flightListSource;
            set
            {
                if (Equals(FlightListSource, value))
                {
                    return;
                }

                _flightListSource = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Tablets use 80% of the medium height; phones scale 37 by the screen coefficient, so a
        /// coefficient of 1.5 gives 55.5.
        /// </summary>
        public double ImageSize =>
            Device.Idiom == TargetIdiom.Tablet
                ? CommonStatic.Instance.MediumHeight * 0.8
                : 37 * CommonStatic.Instance.ScreenCoef;

        public void SetBusy(string text)
        {
        }

        /// <summary>
        /// Marks the flight whose ID matches LastItemSelected, or the first flight when there is no
        /// match or no previous selection; an empty or null list is left alone.
        /// </summary>
        private void SelectLastFlight()
        {
            if (FlightListItems?.Count > 0)
            {
                FlightListItemDto lastItem = LastItemSelected;
                FlightListItemDto item = FlightListItems.FirstOrDefault(x => x.ID == lastItem?.ID);
                if (item != null)
                {
                    item.IsSelected = true;
                    return;
                }

                FlightListItems[0].IsSelected = true;
            }
        }

        /// <summary>
        /// Refreshes the stored flights and the shown list. The filter is loaded first because
        /// SetListSourceAsync builds the list from it. The server path runs only when the device
        /// has connectivity and the session check succeeds. Otherwise the list is rebuilt from what
        /// is already stored.
        /// </summary>
        public async Task UpdateListAsync(bool forceRefresh, CancellationToken? cancellationToken = null)
        {
            await _filterSettings.LoadFilterFromDb();
            bool isInternet = Utils.IsInternet();
            if (isInternet)
            {
                isInternet = await _apiServices.CheckSessionAndRefreshIfRequired();
            }

            if (isInternet)
            {
                await new Func<Task<bool>>(async () =>
                {
                try
                {
                    string sessionId = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey,
                        string.Empty);

                    // The time is taken before the request, so flights changed while it is in
                    // flight fall after the stored ChangedAfter point and come back next time.
                    DateTime retrievedTime = DateTime.Now;
                    FlightListSearchResponseRoot cdApiReply = await _apiServices.GetFlightList(
                        CreateFlightSearchRequest(), sessionId,
                        cancellationToken);
                    // Results are used only when the items list exists and the response reports
                    // success; otherwise an error toast is shown and nothing is stored.
                    if (cdApiReply?.Body?.GetFlightListSearchResponse?.GetFlightListSearchResult?.Items is
                        { } itemsList && cdApiReply.Body.GetFlightListSearchResponse.GetFlightListSearchResult.Response?.Succeed == true)
                    {
                        IEnumerable<FlightListItem> flightEntities =
                            ConvertorHelper.FlightListItemModelConvertor(itemsList);
                        // Filing information is merged into the entities before they are saved, so
                        // the stored flights carry it.
                        await AddETDsAsync(flightEntities);
                        await flightListItemRepository.UpdateFlights(flightEntities, true);
                        // The retrieval time is saved only after the flights are stored, so a
                        // failed call asks again from the previous point.
                        AppSetting.Instance.AddOrUpdateValue(CommonConstants.FlightListRetrievedKey, retrievedTime);

                        await SetListSourceAsync(cancellationToken);
                        SelectLastFlight();

                        // Airport names are resolved on a separate conversion of the reply items;
                        // missing airports end up in the airport repository, and any codes the
                        // server could not return are listed in a toast.
                        IEnumerable<FlightListItemDto> cdSmlDataList = ConvertorHelper.FlightListItemConvertor(itemsList);
                        string result = await SetFullAirportNamesAsync(cdSmlDataList);
                        if (!string.IsNullOrEmpty(result))
                        {
                            ToastUtils.ShowTemporayMessage(ToastType.Confirmation,
                                $"{AppResource.cant_retrieve_airports}:\r\n{result}");
                        }
                    }
                    else
                    {
                        ToastUtils.ShowTemporayMessage(ToastType.Error, "Can't retrieve Flight List");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception's message is preferred because it usually names the
                    // actual cause.
                    ToastUtils.ShowTemporayMessage(ToastType.Error, "- " + (ex.InnerException?.Message ?? ex.Message) + " !!!");
                    Utils.TrackErrorWithAdditionalParam(ex);
                    return false;
                }

                return true;
            }).Invoke();
            }
            else
            {
                // Offline path: the list is rebuilt only from the stored flights and the current
                // filter.
                await new Func<Task<bool>>(async () =>
                {
                    await SetListSourceAsync(cancellationToken);
                    SelectLastFlight();
                    return false;
                }).Invoke();
            }
        }

        /// <summary>
        /// Adds filing data to fresh flight entities. Gufis that are empty or don't parse as GUIDs
        /// are skipped, and the rest go out in one request. Each reply is matched to the entity
        /// whose Gufi string equals the reply Guid's ToString(), which is the lowercase hyphenated
        /// form, so other spellings of the same GUID don't match. Any exception is tracked and
        /// swallowed, so the update goes on without filing data.
        /// </summary>
        private async Task AddETDsAsync(IEnumerable<FlightListItem> flightEnties)
        {
            try
            {
                if (flightEnties?.Any() == true)
                {
                    List<Guid> gufis = flightEnties.Where(fli => !string.IsNullOrEmpty(fli.Gufi) && Guid.TryParse(fli.Gufi, out _)).Select(fli => Guid.Parse(fli.Gufi)).ToList();
                    var retInformation = await this.cdFilingService.RetrieveFlightPlanFilingInformationForFlights(gufis);
                    if (retInformation != null && retInformation.Any())
                    {
                        retInformation.ForEach(filInfo =>
                        {
                            if (filInfo != null)
                            {
                                FlightListItem entity = flightEnties.FirstOrDefault(fe => fe is { Gufi: { } gufi } && gufi == filInfo.Gufi.ToString());
                                if (entity != null)
                                {
                                    // Only the off-block time and the cancelled and delayed flags
                                    // are copied; other entity fields keep the server values.
                                    entity.EOBT = filInfo.EstimatedOffBlockTime;
                                    entity.IsCancelled = filInfo.IsCancelled;
                                    entity.IsDelayed = filInfo.IsDelayed;
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
            }
        }


        /// <summary>
        /// Rebuilds FlightListSource from the filter settings and reapplies the current search. A
        /// null filtered list changes nothing. On iOS each cell gets the safe-area insets as
        /// padding. The source is stored as a clone so later search results never share list
        /// objects with it. The search runs without its indicator because this is already part of a
        /// larger update.
        /// </summary>
        private async Task SetListSourceAsync(CancellationToken? cancellationToken = null)
        {
            IEnumerable<FlightListItemDto> filteredList = await _filterSettings.HandleFilterData();

            await LanguageExt.IfSomeAsync(
                filteredList != null
                    ? Prelude<List<FlightListItemDto>>.Some(filteredList.ToList())
                    : Prelude<List<FlightListItemDto>>.None(),
                async listDb =>
                {
                    LanguageExt.IfSome(
                        Device.RuntimePlatform == Device.iOS ? Prelude<bool>.Some(true) : Prelude<bool>.None(),
                        isIos =>
                        {
                            listDb.ForEach(x => { x.CellPadding = SafeAreaInsets; });
                            return true;
                        });

                    FlightListSource = listDb.Clone();
                    await SearchFlightsAsync(SearchString, true);

                    // The hasItems branch reselects the last flight on tablets; the noItems branch
                    // shows the no-records toast when the search left nothing to show.
                    LanguageExt.None(
                        LanguageExt.Some(
                            FlightListItems?.Any() == true ? Prelude<bool>.Some(true) : Prelude<bool>.None(),
                            hasItems =>
                            {
                                LanguageExt.IfSome(
                                    Device.Idiom == TargetIdiom.Tablet ? Prelude<bool>.Some(true) : Prelude<bool>.None(),
                                    isTablet =>
                                    {
                                        // Selection touches pages and bound items, so it is queued
                                        // on the main thread.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            HandleItemSelected(LastItemSelected);
                                        });
                                        return true;
                                    });
                            }),
                        noItems => ToastUtils.ShowTemporayMessage(ToastType.Confirmation, AppResource.no_records_filtered));

                    LanguageExt.IfSome(
                        cancellationToken?.IsCancellationRequested == true
                            ? Prelude<bool>.Some(true)
                            : Prelude<bool>.None(),
                        isCancelled => true);

                    return listDb;
                });
        }

        /// <summary>
        /// Builds the incremental request. ChangedAfter is the stored retrieval time in UTC, in the
        /// sortable "s" format, with no zone suffix. Before any successful retrieval the stored
        /// default is DateTime.MinValue, which asks for flights changed since the earliest possible
        /// date.
        /// </summary>
        private static FlightSearchRequest CreateFlightSearchRequest()
        {
            DateTime lastTimeLoadList = AppSetting.Instance.GetValueOrDefault(CommonConstants.FlightListRetrievedKey,
                DateTime.MinValue);
            return new FlightSearchRequest
            {
                ChangedAfter = lastTimeLoadList.ToUniversalTime().ToString("s")
            };
        }

        /// <summary>
        /// Fills DepAirportFull and DestAirportFull from the local airport repository and returns
        /// the codes that are not stored there. Within each flight the counter i is 1 for DEP and 2
        /// for DEST. Empty codes and names already filled are skipped. Each code is returned once.
        /// For example, flights with DEP X and DEST Y, then DEP Y, return just ["Y"] when only X is
        /// stored. The items are changed in place.
        /// </summary>
        public async Task<List<string>> GetIcao4RetrieveAndFillExistingAsync(IEnumerable<FlightListItemDto> flightList)
        {
            var icao4Retrieve = new List<string>();
            foreach (FlightListItemDto item in flightList)
            {
                var i = 0;
                var icaosForGet = new[] { item.DEP, item.DEST };
                foreach (string icao in icaosForGet)
                {
                    i++;
                    if (!string.IsNullOrEmpty(icao))
                    {
                        if ((i == 1 ? string.IsNullOrEmpty(item.DepAirportFull) : string.IsNullOrEmpty(item.DestAirportFull)))
                        {
                            var airport = await this.airportRepository.GetAirportDb(icao);
                            if (airport != null)
                            {
                                if (i == 1)
                                {
                                    item.DepAirportFull = airport.Name;
                                }
                                else
                                {
                                    item.DestAirportFull = airport.Name;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(icao) && !icao4Retrieve.Contains(icao))
                                {
                                    icao4Retrieve.Add(icao);
                                }
                            }
                        }
                    }
                }
            }

            return icao4Retrieve;
        }

        /// <summary>
        /// Narrows FlightListSource by the search text into FlightListItems. It does nothing when
        /// another search holds _searchLock or when no source exists yet. Text that is null or
        /// whitespace shows a copy of the whole source. Otherwise a flight matches when
        /// FirstListColumn or Dep_Dest contains the text, ignoring case under the current culture;
        /// null fields count as empty. Typing "lh" matches "LH123". The filtering runs
        /// synchronously before the final await.
        /// </summary>
        private async Task SearchFlightsAsync(string searchString, bool withoutIndicator = false)
        {
            if (Interlocked.Read(ref _searchLock) == 0 && FlightListSource != null)
            {
                _ = Interlocked.Increment(ref _searchLock);
                if (!withoutIndicator)
                {
                    FlightListBusy = true;
                }

                try
                {
                    if(!string.IsNullOrWhiteSpace(searchString))
                    {
                        FlightListItems = FlightListSource
                            .Where(x => (x.FirstListColumn ?? string.Empty).Contains(searchString,
                                            StringComparison.CurrentCultureIgnoreCase) ||
                                        (x.Dep_Dest ?? string.Empty).Contains(searchString,
                                            StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }
                    else
                    {
                        FlightListItems = FlightListSource.Clone();
                    }
                }
                finally
                {
                    if (!withoutIndicator)
                    {
                        FlightListBusy = false;
                    }

                    // Released in finally so an exception during filtering cannot leave every
                    // later search blocked.
                    _ = Interlocked.Decrement(ref _searchLock);
                }
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Completes airport names and returns any codes that could not be fetched. A first pass
        /// fills names from the repository. Codes still missing go out in a single request as a
        /// comma-joined list under the stored session. Fetched airports are saved, and a second
        /// pass fills names from them. A null reply returns the joined codes, such as "X,Y", for
        /// the caller's toast. An empty string means nothing was missing or the fetch succeeded.
        /// </summary>
        private async Task<string> SetFullAirportNamesAsync(IEnumerable<FlightListItemDto> flightList)
        {
            string result = string.Empty;
            List<string> icao4Retrieve = await GetIcao4RetrieveAndFillExistingAsync(flightList);

            if (icao4Retrieve != null && icao4Retrieve.Any())
            {
                string icaoString = string.Join(",", icao4Retrieve);
                GetAirportListRequest request = new GetAirportListRequest()
                {
                    SessionID = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty),
                    ICAOList = icaoString
                };
                var data =
                    await _apiServices.GetAirportList<AirportResponseEnvelope>(
                        request);
                if (data != null)
                {
                    List<Airport> airports = data.Body.GetAirportListResponse.GetAirportListResult.Airports.Airport;
                    await airportRepository.InsertOrUpdateAirport(airports.AirportModelConvertor());
                }
                else
                {
                    result = icaoString;
                }

                // The second pass picks up the airports just saved to the repository.
                icao4Retrieve = await GetIcao4RetrieveAndFillExistingAsync(flightList);
            }

            return result;
        }

    }
}
