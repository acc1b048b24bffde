/*
 * Shows text filters for tail, crew, departure, destination and flight number, each paired with a
 * switch, plus three pickers for a start value, a sort field and a sort type. On appearing it
 * reads the current user's stored settings on a background task and fills the controls on the main
 * thread. On disappearing, on Done, or on the tail entry's Completed, it writes every control back
 * as one row per setting type. It then closes the master pane on the main thread and tells the
 * visible detail page to refresh. Each text field has separate iOS and Android entries, and only
 * the one matching Device.RuntimePlatform is read or written.
 */
using Autofac;
using GALRANIA.Core.Common.Keys;
using Enums = GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.CustomControls.Controls;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.HelperClasses;
using BraraFen.Standard.ViewModels;
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GALRANIA.Core.Common.Base;
using System.Threading.Tasks;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterMasterPage : BaseContentPage
    {
        /// <summary>
        /// Resolved in the constructor. It supplies the repository and Dalservices, and it raises
        /// donePressed.
        /// </summary>
        readonly FilterPageViewModel viewModel;
        IDalServices _dalServices;
        /// <summary>
        /// Taken from the view model, so every read and write on this page goes through the view
        /// model's repository.
        /// </summary>
        public readonly IFilterDbSettingsRepository filterDbSettingsRepository;

        /// <summary>
        /// The Done button of the view model saves and applies the filter, as the entry's Completed
        /// does.
        /// </summary>
        public FilterMasterPage()
        {
            InitializeComponent();
            // Resolved from the Autofac container held on StartUp. This must run before the two
            // assignments below, which read from the view model.
            viewModel = StartUp._containerAutoFac.Resolve<FilterPageViewModel>();
            _dalServices = viewModel.Dalservices;
            filterDbSettingsRepository = viewModel.filterDbSettingsRepository;
            viewModel.donePressed += BtnDone_Clicked;
            BindingContext = viewModel;
        }

        /// <summary>
        /// Walks MainPage, a NavigationPage, to its current MasterDetialMainPage, then to that
        /// page's Detail NavigationPage and its current page. It stops silently at the first link
        /// of an unexpected type. It is static and parameterless so it can be passed straight to
        /// Device.BeginInvokeOnMainThread, because it touches UI.
        /// </summary>
        private static void HandleApplyFilter()
        {
            if(Application.Current.MainPage is NavigationPage rootMaster)
            {
                if (rootMaster.CurrentPage is MasterDetialMainPage masterDetialMainPage)
                {
                    // The master pane is hidden before the detail type is checked, so it closes
                    // even when the detail page is neither handled type.
                    masterDetialMainPage.IsPresented = false;
                    if(masterDetialMainPage.Detail is NavigationPage navigationPage)
                    {
                        switch (navigationPage.CurrentPage)
                        {
                            case FlightListPage flightListPage:
                                flightListPage.HandleFilterDone();
                                break;
                            case TabletMainPage tabletMainPage:
                                tabletMainPage.UpdateList(false);
                                break;
                            // Any other detail page is left without a refresh.
                            default: return;
                        }
                    } 
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // LoadFilterSettings returns at once; the controls are filled later, when the
            // background reads finish.
            LoadFilterSettings();
        }

        protected override async void OnDisappearing()
        {
            // The continuation runs whether the save succeeded or faulted, so the apply step
            // always runs. BeginInvokeOnMainThread only queues HandleApplyFilter, so
            // base.OnDisappearing can run before the list is refreshed.
            await SaveFilterSettings().ContinueWith(task => Device.BeginInvokeOnMainThread(HandleApplyFilter));
            base.OnDisappearing();
        }

        void TxtTailFilter_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Typing text turns the switch on; clearing the text or leaving only spaces turns it
            // off.
            SetTextSwitch(Device.RuntimePlatform == "iOS" ? _txtTailFilterIOS : _txtTailFilterAndroid, _switchTailFilter);
        }

        void TxtCrewFilter_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SetTextSwitch(Device.RuntimePlatform == "iOS" ? _txtCrewFilterIOS : _txtCrewFilterAndroid, _switchCrewFilter);
        }

        /// <summary>
        /// Only the off state acts; turning a switch on leaves the text as it is. Clearing the text
        /// fires TextChanged, and SetTextSwitch then finds empty text with the switch already off,
        /// so the two handlers do not loop.
        /// </summary>
        void CheckToggleOff(Switch switchControl, RadEntry entryControl)
        {
            if (switchControl.IsToggled == false)
            {
                entryControl.Text = string.Empty;
            }
        }

        void SwitchDepFilter_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            CheckToggleOff(_switchDepFilter, Device.RuntimePlatform == "iOS" ? _txtDepFilterIOS : _txtDepFilterAndroid);
        }

        void SwitchDestFilter_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            CheckToggleOff(_switchDestFilter, Device.RuntimePlatform == "iOS" ? _txtDestFilterIOS : _txtDestFilterAndroid);
        }

        void SwitchFlightNoFilter_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            CheckToggleOff(_switchFlightNoFilter, Device.RuntimePlatform == "iOS" ? _txtFlightNoFilterIOS : _txtFlightNoFilterAndroid);
        }

        void TxtDepFilter_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SetTextSwitch(Device.RuntimePlatform == "iOS" ? _txtDepFilterIOS : _txtDepFilterAndroid, _switchDepFilter);
        }

        void TxtDestFilter_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SetTextSwitch(Device.RuntimePlatform == "iOS" ? _txtDestFilterIOS : _txtDestFilterAndroid, _switchDestFilter);
        }

        void TxtFlightNoFilter_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SetTextSwitch(Device.RuntimePlatform == "iOS" ? _txtFlightNoFilterIOS : _txtFlightNoFilterAndroid, _switchFlightNoFilter);
        }

        void SwitchCrewFilter_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            CheckToggleOff(_switchCrewFilter, Device.RuntimePlatform == "iOS" ? _txtCrewFilterIOS : _txtCrewFilterAndroid);
        }

        void SwitchTailFilter_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            CheckToggleOff(_switchTailFilter, Device.RuntimePlatform == "iOS" ? _txtTailFilterIOS : _txtTailFilterAndroid);
        }

        /// <summary>
        /// Same path as the Done button: save on the thread pool, then apply on the main thread.
        /// </summary>
        void TxtTailFilter_Completed(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                await SaveFilterSettings();
            }).ContinueWith(task => Device.BeginInvokeOnMainThread(HandleApplyFilter));
        }

        /// <summary>
        /// Writes nine rows in sequence, each keyed by user name plus setting name; for example,
        /// user "u1" and Tail give PrimKey "u1Tail". The control properties are read at the moment
        /// each row is built.
        /// </summary>
        public async Task SaveFilterSettings()
        {
            string currentUserName = AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, "");
            // This row is stored as "true" on every save, whatever the filters hold.
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { Value = "true", UserName = currentUserName, Id = (int)Enums.SettingType.IsUsed, PrimKey = currentUserName + Enums.SettingType.IsUsed.ToString() });
            // With the switch off, an empty string is stored whatever the entry shows. With it on,
            // Text is trimmed directly, so the toggled entry is expected to hold non-null text.
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { UserName = currentUserName, Id = (int)Enums.SettingType.Tail, Value = _switchTailFilter.IsToggled ? (Device.RuntimePlatform == "iOS" ? _txtTailFilterIOS.Text.Trim() : _txtTailFilterAndroid.Text.Trim()) : string.Empty, PrimKey = currentUserName + Enums.SettingType.Tail.ToString() });
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { UserName = currentUserName, Id = (int)Enums.SettingType.Crew, Value = _switchCrewFilter.IsToggled ? (Device.RuntimePlatform == "iOS" ? _txtCrewFilterIOS.Text.Trim() : _txtCrewFilterAndroid.Text.Trim()) : string.Empty, PrimKey = currentUserName + Enums.SettingType.Crew.ToString() });
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { UserName = currentUserName, Id = (int)Enums.SettingType.Departure, Value = _switchDepFilter.IsToggled ? (Device.RuntimePlatform == "iOS" ? _txtDepFilterIOS.Text.Trim() : _txtDepFilterAndroid.Text.Trim()) : string.Empty, PrimKey = currentUserName + Enums.SettingType.Departure.ToString() });
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { UserName = currentUserName, Id = (int)Enums.SettingType.Destination, Value = _switchDestFilter.IsToggled ? (Device.RuntimePlatform == "iOS" ? _txtDestFilterIOS.Text.Trim() : _txtDestFilterAndroid.Text.Trim()) : string.Empty, PrimKey = currentUserName + Enums.SettingType.Destination.ToString() });
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { UserName = currentUserName, Id = (int)Enums.SettingType.FlightNumber, Value = _switchFlightNoFilter.IsToggled ? (Device.RuntimePlatform == "iOS" ? _txtFlightNoFilterIOS.Text.Trim() : _txtFlightNoFilterAndroid.Text.Trim()) : string.Empty, PrimKey = currentUserName + Enums.SettingType.FlightNumber.ToString() });
            // Stores GetStdIndex of the selected item's text, not the picker position. When
            // nothing is selected (SelectedIndex -1), it stores an empty string;
            // LoadFilterSettings then fails to parse that and keeps DefaultStd.
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.StdStart, Value = (_stdStart.SelectedIndex >= 0 && _stdStart.Items.Count > _stdStart.SelectedIndex) ? viewModel.GetStdIndex(_stdStart.Items[_stdStart.SelectedIndex]).ToString() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.StdStart.ToString() });
            // The raw picker position is stored. No selection gives "-1", which parses back to -1
            // on load.
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.SortField, Value = _sortField.SelectedIndex.ToString(), UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.SortField.ToString() });
            await filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.SortType, UserName = currentUserName, Value = _sortType.SelectedIndex.ToString(), PrimKey = currentUserName + Enums.SettingType.SortType.ToString() });
        }

        /// <summary>
        /// The try only covers starting the background task. Exceptions thrown inside that task
        /// stay on the task, which is never awaited, so they do not reach the catch below.
        /// </summary>
        public void LoadFilterSettings()
        {
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Load filer setting master page");
                var currentUserName = AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, string.Empty);

                Task.Run(async () => {
                    // The text reads have no fallback; whatever the repository returns goes
                    // straight into the entries.
                    var tailText = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.Tail, currentUserName);
                    var crewText = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.Crew, currentUserName);
                    var depText = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.Departure, currentUserName);
                    var destText = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.Destination, currentUserName);
                    var flightText = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightNumber, currentUserName);
                    // Each integer setting starts at its default. It keeps that default if the
                    // read throws or the value is not an integer, as with the empty string saved
                    // for no StdStart selection.
                    int stdIndex = FilterSettings.DefaultStd;
                    try
                    {
                        string stdVal = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.StdStart, currentUserName);
                        stdIndex = int.Parse(stdVal);
                    }
                    catch { }

                    int sortIndex = FilterSettings.DefaultSortField;
                    try
                    {
                        var sortStr = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.SortField, currentUserName);
                        sortIndex = int.Parse(sortStr);
                    }
                    catch { }

                    int sortTypeIndex = FilterSettings.DefaultSortType;
                    try
                    {
                        var sortType = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.SortType, currentUserName);
                        sortTypeIndex = int.Parse(sortType);
                    }
                    catch { }

                    // Controls may only be changed on the main thread. Setting Text fires
                    // TextChanged only when the value changes, so the explicit SetTextSwitch calls
                    // keep each switch in step even when the loaded text equals what is already
                    // shown.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Device.RuntimePlatform == "iOS")
                        {
                            _txtTailFilterIOS.Text = tailText;
                            _txtCrewFilterIOS.Text = crewText;
                            _txtDepFilterIOS.Text = depText;
                            _txtDestFilterIOS.Text = destText;
                            _txtFlightNoFilterIOS.Text = flightText;
                            SetTextSwitch(_txtTailFilterIOS, _switchTailFilter);
                            SetTextSwitch(_txtCrewFilterIOS, _switchCrewFilter);
                            SetTextSwitch(_txtDepFilterIOS, _switchDepFilter);
                            SetTextSwitch(_txtDestFilterIOS, _switchDestFilter);
                            SetTextSwitch(_txtFlightNoFilterIOS, _switchFlightNoFilter);
                        }
                        else
                        {
                            _txtTailFilterAndroid.Text = tailText;
                            _txtCrewFilterAndroid.Text = crewText;
                            _txtDepFilterAndroid.Text = depText;
                            _txtDestFilterAndroid.Text = destText;
                            _txtFlightNoFilterAndroid.Text = flightText;
                            SetTextSwitch(_txtTailFilterAndroid, _switchTailFilter);
                            SetTextSwitch(_txtCrewFilterAndroid, _switchCrewFilter);
                            SetTextSwitch(_txtDepFilterAndroid, _switchDepFilter);
                            SetTextSwitch(_txtDestFilterAndroid, _switchDestFilter);
                            SetTextSwitch(_txtFlightNoFilterAndroid, _switchFlightNoFilter);
                        }

                        // The parsed number is assigned straight to SelectedIndex, after the text
                        // fields are set.
                        _stdStart.SelectedIndex = stdIndex;
                        _sortField.SelectedIndex = sortIndex;
                        _sortType.SelectedIndex = sortTypeIndex;
                    });
                });
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
            }
        }

        /// <summary>
        /// A null entry, or null or whitespace-only text, means off. The text is read before
        /// dispatching, and the switch is set only when it differs, which avoids a redundant
        /// Toggled event. For example, text "  " with the switch on sets it off; CheckToggleOff
        /// then clears the text to "".
        /// </summary>
        static void SetTextSwitch(RadEntry entry, Switch switchControl)
        {
            var bNotEmpty = !string.IsNullOrEmpty(entry?.Text?.Trim());
            Device.BeginInvokeOnMainThread(() =>
            {
                if(switchControl.IsToggled != bNotEmpty)
                {
                    switchControl.IsToggled = bNotEmpty;
                }
            });
        }

        /// <summary>
        /// Selects the first item whose text equals value exactly. It returns false and leaves the
        /// current selection unchanged when no item matches.
        /// </summary>
        static bool SelectPickerItem(Picker picker, string value)
        {
            for (int i = 0; i < picker.Items.Count; i++)
            {
                if (picker.Items[i] == value)
                {
                    picker.SelectedIndex = i;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the controls and the view model's stored filter but neither saves nor applies;
        /// that happens when the page disappears. Turning each switch off already clears its text
        /// through CheckToggleOff, and the explicit clears below cover switches that were already
        /// off.
        /// </summary>
        void BtnClearFilter_Clicked(object sender, EventArgs e)
        {
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Clear master page filter");
                _switchTailFilter.IsToggled = false;
                _switchCrewFilter.IsToggled = false;
                _switchDepFilter.IsToggled = false;
                _switchDestFilter.IsToggled = false;
                _switchFlightNoFilter.IsToggled = false;

                if (Device.RuntimePlatform == "iOS")
                {
                    _txtCrewFilterIOS.Text = String.Empty;
                    _txtTailFilterIOS.Text = String.Empty;
                    _txtDepFilterIOS.Text = String.Empty;
                    _txtDestFilterIOS.Text = String.Empty;
                    _txtFlightNoFilterIOS.Text = String.Empty;
                }
                else
                {
                    _txtCrewFilterAndroid.Text = String.Empty;
                    _txtTailFilterAndroid.Text = String.Empty;
                    _txtDepFilterAndroid.Text = String.Empty;
                    _txtDestFilterAndroid.Text = String.Empty;
                    _txtFlightNoFilterAndroid.Text = String.Empty;
                }

                // The pickers return to the same defaults that LoadFilterSettings falls back on.
                _stdStart.SelectedIndex = FilterSettings.DefaultStd;
                _sortField.SelectedIndex = FilterSettings.DefaultSortField;
                _sortType.SelectedIndex = FilterSettings.DefaultSortType;
                // Started without awaiting, so the handler returns before ClearFilter finishes,
                // and any failure inside it is not seen by the catch below.
                Task.Run(async () =>
                {
                    await viewModel.FilterSettings.ClearFilter();    
                });
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
            }
        }

        /// <summary>
        /// Raised through the view model's donePressed as well as from the page. It saves on the
        /// thread pool, then refreshes the detail page on the main thread.
        /// </summary>
        void BtnDone_Clicked(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                await SaveFilterSettings();
            }).ContinueWith(task => Device.BeginInvokeOnMainThread(HandleApplyFilter));
        }
    }
}
