/*
 * Drives a side menu that holds both a flight-list filter panel and the menu items, switching
 * between them through Utils.ShowFilter. Each of five text filters is paired with a switch, and
 * the handlers keep the two in step. Typing non-blank text turns the switch on, and turning the
 * switch off clears the text. ProcessDone writes the filter values for the current user through
 * the filter repository, then refreshes the tablet flight list. LoadFilterSettings restores the
 * saved values and falls back to the FilterSettings defaults. SelectedItem routes a tapped menu
 * cell to navigation, app sharing or a feedback email.
 */
using System;
using System.Net;
using System.Reflection;
using BraraFen.Standard.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Common.Keys;
using Enums = GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Common.Base;
using BraraFen.Standard.Interfaces;
using GALRANIA.Core.CustomControls.Controls;
using Xamarin.Essentials;

namespace BraraFen.Standard
{
    using Autofac;
    using GALRANIA.Core.Common.Interfaces;
    using GALRANIA.Core.CustomControls.NavigationService;
    using GALRANIA.Core.Entities;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public class MenuPage : BaseContentPage
    {
        #region Constant

        /// <summary>
        /// Number of localized STD start choices; FillStdPickerData reads this many resource
        /// strings, and the stored STD value is a position in that array.
        /// </summary>
        public static readonly int StdFilterCount = 6;
        #endregion

        #region Fields

        /// <summary>
        /// Visible only while the filter panel is hidden; ShowItems always sets it to the opposite
        /// of Utils.ShowFilter.
        /// </summary>
        private readonly Grid _gridMenu;

        /// <summary>
        /// The entry texts are saved only while their paired switch is on; SaveFilterSettings
        /// writes an empty string for an entry whose switch is off.
        /// </summary>
        private readonly ExtEntry _txtTailFilter;

        private readonly ExtEntry _txtCrewFilter;

        private readonly ExtEntry _txtDepFilter;

        private readonly ExtEntry _txtDestFilter;

        private readonly ExtEntry _txtFlightNoFilter;

        /// <summary>
        /// The switches mirror whether the paired entry holds non-blank text, via SetTextSwitch,
        /// and switching one off clears that entry through CheckToggleOff.
        /// </summary>
        private readonly Switch _switchTailFilter;

        private readonly Switch _switchCrewFilter;

        private readonly Switch _switchDepFilter;

        private readonly Switch _switchDestFilter;

        private readonly Switch _switchFlightNoFilter;

        /// <summary>
        /// This panel and _topPanel are shown only while Utils.ShowFilter is true.
        /// </summary>
        private readonly StackLayout _layoutFilter;

        private readonly StackLayout _topPanel;

        /// <summary>
        /// The _std start
        /// </summary>
        private readonly Picker _stdStart;

        /// <summary>
        /// The _sort field
        /// </summary>
        private readonly Picker _sortField;

        /// <summary>
        /// The _sort type
        /// </summary>
        private readonly Picker _sortType;

        /// <summary>
        /// The _STD strings
        /// </summary>
        private readonly string[] _stdStrings;

        /// <summary>
        /// The _st done
        /// </summary>
        private readonly StackLayout _stDone;

        /// <summary>
        /// The _label done
        /// </summary>
        private readonly Label _labelDone;

        /// <summary>
        /// The _bk color
        /// </summary>
        private readonly Xamarin.Forms.Color _bkColor = Utils.SelnoTixBlue;

        /// <summary>
        /// The _manager
        /// </summary>
        private readonly ResourceManager _manager = new ResourceManager("BraraFen.Standard.AppResource", typeof(StartUp).GetTypeInfo().Assembly);

        /// <summary>
        /// The _dal services
        /// </summary>
        private readonly IDalServices _dalServices;

        /// <summary>
        /// The _filter settings
        /// </summary>
        private readonly IFilterSettings _filterSettings;
        #endregion

        #region IOC
        /// <summary>
        /// LoadFilterSettings reads through this instance, while SaveFilterSettings resolves its
        /// own repository from a fresh container scope.
        /// </summary>
        private readonly IFilterDbSettingsRepository filterDbSettingsRepository;
        #endregion

        #region ctor
        /// <summary>
        /// ShowItems changes its vertical alignment on some Android versions to match whether the
        /// filter is shown.
        /// </summary>
        private readonly ScrollView scrollView;

        private readonly StackLayout mainPanel;

        private StackLayout footerStackLayout;

        /// <summary>
        /// Resource keys are 1-based while the array is 0-based: for i = 1 the key "filter_std1"
        /// fills index 0, and for i = 6 the key "filter_std6" fills index 5. The order of this
        /// array defines the numbers that GetStdIndex saves.
        /// </summary>
        private string[] FillStdPickerData()
        {
            string[] result = new string[StdFilterCount];
            for(int i = 1; i <= StdFilterCount; i++)
            {
                result[i-1] = _manager.GetString($"filter_std{i}");
            }
            return result;
        }

        #region Event

        /// <summary>
        /// Only turning a switch off has an effect here. Turning one on with empty text leaves the
        /// text empty, so the filter stays blank until the user types.
        /// </summary>
        private void CheckToggleOff(Switch switchControl, Entry entryControl)
        {
            if(!switchControl.IsToggled)
            {
                entryControl.Text = string.Empty;
            }
        }

        /// <summary>
        /// Each Toggled or TextChanged handler below forwards to CheckToggleOff or SetTextSwitch
        /// with its own switch and entry pair.
        /// </summary>
        private void SwitchDepFilter_Toggled(object sender, ToggledEventArgs e)
        {
            CheckToggleOff(_switchDepFilter,_txtDepFilter);
        }
        private void SwitchDestFilter_Toggled(object sender, ToggledEventArgs e)
        {
            CheckToggleOff(_switchDestFilter,_txtDestFilter);
        }
        private void SwitchFlightNoFilter_Toggled(object sender, ToggledEventArgs e)
        {
            CheckToggleOff(_switchFlightNoFilter,_txtFlightNoFilter);
        }
        private void TxtDepFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextSwitch(_txtDepFilter,_switchDepFilter);
        }
        private void TxtDestFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextSwitch(_txtDestFilter,_switchDestFilter);
        }
        private void TxtFlightNoFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextSwitch(_txtFlightNoFilter,_switchFlightNoFilter);
        }
        private void SwitchCrewFilter_Toggled(object sender, ToggledEventArgs e)
        {
            CheckToggleOff(_switchCrewFilter, _txtCrewFilter);
        }
        private void SwitchTailFilter_Toggled(object sender, ToggledEventArgs e)
        {
            CheckToggleOff(_switchTailFilter,_txtTailFilter);
        }

        /// <summary>
        /// Flashes the done button gray for 250 ms, restores its colours, then waits 350 ms more on
        /// the main thread before acting on the parent page. The settings are saved only when the
        /// parent is a TabletMainPage. With any other parent, nothing beyond the flash happens.
        /// </summary>
        public async void ProcessDone()
        {
            _stDone.BackgroundColor = Color.Gray;
            _labelDone.BackgroundColor = Color.Gray;

            await App.SleepAsync(250);
            _stDone.BackgroundColor = Color.Transparent;
            _labelDone.BackgroundColor = _bkColor;

            Device.BeginInvokeOnMainThread(async () =>
            {
                var parent = Parent;

                if (parent is Page page)
                {
                    await App.SleepAsync(350);
                    if(!(page is FlightListPage))
                    {
                        if(page is TabletMainPage tabletMainPage)
                        {
                            // The list is hidden while settings are saved and refreshed. The save
                            // is awaited before UpdateList, so the values are written before the
                            // list updates.
                            tabletMainPage.SetFlightListVisibilty(false);
                            await SaveFilterSettings();
                            tabletMainPage.UpdateList(false);

                            tabletMainPage.SetFlightListVisibilty(true);
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Finishing input in the tail entry acts the same as tapping the done button.
        /// </summary>
        private void TxtTailFilter_Completed(object sender, EventArgs e)
        {
            ProcessDone();
        }

        /// <summary>
        /// Setting the switches to false also raises Toggled, which clears the texts through
        /// CheckToggleOff; the explicit clears cover switches that were already off. Pickers return
        /// to the FilterSettings defaults.
        /// </summary>
        private void BtnClearFilter_Clicked(object sender, EventArgs e)
        {
            _switchTailFilter.IsToggled = false;
            _switchCrewFilter.IsToggled = false;
            _switchDepFilter.IsToggled = false;
            _switchDestFilter.IsToggled = false;
            _switchFlightNoFilter.IsToggled = false;
            _txtCrewFilter.Text = string.Empty;
            _txtTailFilter.Text = string.Empty;
            _txtDepFilter.Text = string.Empty;
            _txtDestFilter.Text = string.Empty;
            _txtFlightNoFilter.Text = string.Empty;
            _stdStart.SelectedIndex = FilterSettings.DefaultStd;
            _sortField.SelectedIndex = FilterSettings.DefaultSortField;
            _sortType.SelectedIndex = FilterSettings.DefaultSortType;
            // The stored filter is cleared on a thread-pool task that is not awaited, so this
            // handler returns before ClearFilter completes.
            Task.Run(async () =>
            {
                await _filterSettings.ClearFilter();
            });
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        private void TxtCrewFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextSwitch(_txtCrewFilter, _switchCrewFilter);
        }

        /// <summary>
        /// Turns the switch on exactly when the trimmed text is non-empty; for example "  " gives
        /// off and " A1 " gives on. The property is assigned only when it differs, so no Toggled
        /// event is raised when the state already matches.
        /// </summary>
        private static void SetTextSwitch(Entry entry, Switch switchControl)
        {
            bool isValueNotEmpty = !string.IsNullOrEmpty(entry.Text.Trim());

            if (switchControl.IsToggled != isValueNotEmpty)
            {
                switchControl.IsToggled = isValueNotEmpty;
            }
        }

        private void TxtTailFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextSwitch(_txtTailFilter, _switchTailFilter);
        }

        private void StDone_Tapped(object sender, EventArgs e)
        {
            ProcessDone();
        }
        #endregion Event

        #endregion ctor

        /// <summary>
        /// Saves the filter settings.
        /// </summary>
        /// <returns></returns>
        public async Task SaveFilterSettings()
        {
            // Each save uses its own lifetime scope from the static container; the finally block
            // disposes it even when an insert or GetStdIndex throws.
            var scope = StartUp._containerAutoFac.BeginLifetimeScope();

            try
            {
                // Every record is stored under the current user name, or under an empty name when
                // none is set.
                string currentUserName = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, string.Empty);
                var filterDlSetting = scope.Resolve<IFilterDbSettingsRepository>();

                // Each record's PrimKey joins the user name with the setting type's enum name, so
                // user "abc" gets keys such as "abcShowFilter". ShowFilter is always written as
                // "true".
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.ShowFilter, Value = "true", UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.ShowFilter });
                // A text filter is saved trimmed if its switch is on and as an empty string
                // otherwise, so a switched-off filter still overwrites any earlier value.
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterTail, Value = _switchTailFilter.IsToggled ? _txtTailFilter.Text.Trim() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterTail });
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterCrew, Value = _switchCrewFilter.IsToggled ? _txtCrewFilter.Text.Trim() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterCrew });
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterDep, Value = _switchDepFilter.IsToggled ? _txtDepFilter.Text.Trim() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterDep });
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterDest, Value = _switchDestFilter.IsToggled ? _txtDestFilter.Text.Trim() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterDest });
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterFlightNo, Value = _switchFlightNoFilter.IsToggled ? _txtFlightNoFilter.Text.Trim() : string.Empty, UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterFlightNo });
                // STD is saved as the position in _stdStrings of the picker's selected text, not
                // as the picker's own index. For example, a selected text equal to _stdStrings[2]
                // is stored as "2".
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterStd, Value = GetStdIndex(_stdStart.Items[_stdStart.SelectedIndex]).ToString(), UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterStd });
                // Sort field and sort type are saved as the raw picker indices, and
                // LoadFilterSettings assigns them back directly.
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterSortField, Value = _sortField.SelectedIndex.ToString(), UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterSortField });
                await filterDlSetting.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)Enums.SettingType.FlightFilterSortType, Value = _sortType.SelectedIndex.ToString(), UserName = currentUserName, PrimKey = currentUserName + Enums.SettingType.FlightFilterSortType });
            }
            finally
            {
                await scope.DisposeAsync();
            }
        }
        /// <summary>
        /// Loads the filter settings.
        /// </summary>
        /// <returns></returns>
        public async Task LoadFilterSettings()
        {
            // The texts are loaded first and the switches are then derived from them, so a loaded
            // empty value leaves its switch off.
            string currentUserName = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, "");

            _txtTailFilter.Text = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterTail, currentUserName);
            _txtCrewFilter.Text = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterCrew, currentUserName);
            _txtDepFilter.Text = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterDep, currentUserName);
            _txtDestFilter.Text = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterDest, currentUserName);
            _txtFlightNoFilter.Text = await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterFlightNo, currentUserName);

            SetTextSwitch(_txtTailFilter, _switchTailFilter);
            SetTextSwitch(_txtCrewFilter, _switchCrewFilter);
            SetTextSwitch(_txtDepFilter, _switchDepFilter);
            SetTextSwitch(_txtDestFilter, _switchDestFilter);
            SetTextSwitch(_txtFlightNoFilter, _switchFlightNoFilter);

            try
            {
                // A value that fails to parse, or a number outside _stdStrings, lands in the catch
                // and gives the default. If no picker item matches the string, SelectPickerItem
                // leaves the selection unchanged.
                var std = int.Parse(await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterStd, currentUserName));
                SelectPickerItem(_stdStart, _stdStrings[std]);
            }
            catch
            {
                _stdStart.SelectedIndex = FilterSettings.DefaultStd;
            }
            try
            {
                // A failed read or parse sets the default sort field instead; sort type follows
                // the same pattern below.
                _sortField.SelectedIndex = int.Parse(await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterSortField, currentUserName));
            }
            catch
            {
                _sortField.SelectedIndex = FilterSettings.DefaultSortField;
            }
            try
            {
                _sortType.SelectedIndex = int.Parse(await filterDbSettingsRepository.GetFilterSettingAsync(Enums.SettingType.FlightFilterSortType, currentUserName));
            }
            catch
            {
                _sortType.SelectedIndex = FilterSettings.DefaultSortType;
            }
        }

        /// <summary>
        /// Tries to set selected index in the picker
        /// </summary>
        /// <param name="picker">The picker.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool SelectPickerItem(Picker picker, string value)
        {
            // Compares the text with ordinal string equality and selects the first matching item.
            // Returns false without changing the selection when nothing matches.
            for (int i = 0; i < picker.Items.Count; ++i)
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
        /// Get the index of the standard start
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private int GetStdIndex(string value)
        {
            // Linear search over the localized STD strings; a text that is not among them throws,
            // and in SaveFilterSettings that aborts the remaining inserts.
            for (int i = 0; i < _stdStrings.Length; ++i)
            {
                if (value == _stdStrings[i])
                {
                    return i;
                }
            }

            throw new Exception("getStdIndex - invalid value " + value);
        }

        /// <summary>
        /// Shows the items.
        /// </summary>
        public void ShowItems()
        {
            IAppVersion appVersion = DependencyService.Get<IAppVersion>();

            // On Android, when the reported OS major version is 16 or 17, the scroll view is
            // centred while the filter shows and fills otherwise, and the layout is forced to
            // apply the change.
            if (Device.RuntimePlatform == "Android")
            {
                if (appVersion.GetOsMajorVersion() == 16 || appVersion.GetOsMajorVersion() == 17)
                {
                    // MPGA-344 Hide flicker menu and flight list filter.
                    scrollView.VerticalOptions = (Utils.ShowFilter) ? LayoutOptions.Center : LayoutOptions.FillAndExpand;
                    ForceLayout();
                }
            }
            // The filter panels and the menu grid are mutually exclusive, both driven by the
            // shared Utils.ShowFilter flag.
            _topPanel.IsVisible = Utils.ShowFilter;
            _layoutFilter.IsVisible = Utils.ShowFilter;
            _gridMenu.IsVisible = !Utils.ShowFilter;
        }

        /// <summary>
        /// Handles the <see cref="E:SelectedItem" /> event.
        /// </summary>
        /// <param name="cell">The cell.</param>
        public static async void SelectedItem(MenuCell cell)
        {
            // Resets the cell background and clears ShowFilter before routing. Routing compares
            // the cell text with localized resource strings, and a text matching none of them does
            // nothing further.
            cell.View.BackgroundColor = (Color)Application.Current.Resources["menu_background"];
            Utils.ShowFilter = false;

            if (cell.Text == AppResource.about)
            {
                await App.NavigationService.NavigateAsync("AboutPage", true);
            }
            else if (cell.Text == AppResource.help)
            {
                await App.NavigationService.NavigateAsync("HelpPage", true);
            }
            else if (cell.Text == AppResource.settings)
            {
                await App.NavigationService.NavigateAsync("SettingsPage", true);
            }
            else if (cell.Text == AppResource.share_app)
            {
                // On iOS the share title is replaced by the store link; on platforms other than
                // iOS, Android and UWP the link stays null.
                string url = null;
                string shareTitle = AppResource.share_title;

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        url = "https://itunes.apple.com/us/app/pps-brarafen/id886621885";
                        shareTitle = url;
                        break;
                    case Device.Android:
                        url = "https://play.google.com/store/apps/details?id=brarafen.droid";
                        break;
                    case Device.UWP:
                        url = "https://www.microsoft.com/en-us/store/p/brarafen/9pmwthf9gskg";
                        break;
                }
                ShareTextRequest shareBody = new ShareTextRequest
                {
                    Text = shareTitle,
                    Title = shareTitle,
                    Uri = url
                };
                await Share.RequestAsync(shareBody);
            }
            else if (cell.Text == AppResource.login_details)
            {
                await App.NavigationService.NavigateAsync("LoginPage", true);
            }
            else if (cell.Text == AppResource.feedback)
            {
                var appVersion = DependencyService.Get<IAppVersion>();

                // User, device and OS values are HTML-encoded and joined with <br/>. If the
                // platform supplies a mail line ending, every <br/> is replaced with it.
                string body = " <br/><br/>BraraFen App " + appVersion.GetAppVersionBuild() + 
                    "<br/>User: " + WebUtility.HtmlEncode(AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, "")) + 
                    "<br/>Device: " + WebUtility.HtmlEncode(appVersion.GetDeviceName()) + 
                    "<br/>OS: " + WebUtility.HtmlEncode(appVersion.GetOs());

                if (!string.IsNullOrEmpty(appVersion.MailEol()))
                {
                    body = body.Replace("<br/>", appVersion.MailEol());
                }

                try
                {

                    var message = new EmailMessage
                    {
                        Subject = "Feedback",
                        Body = body,
                        To = new System.Collections.Generic.List<string> { "feedback@vendor.example" }
                    };

                    await Email.ComposeAsync(message);

                }
                catch (FeatureNotSupportedException fbsEx)
                {
                    Utils.TrackErrorWithAdditionalParam(fbsEx);
                    ToastUtils.ShowTemporayMessage(Enums.ToastType.Error, "Cant send mail");
                }
                catch (Exception ex)
                {
                    Utils.TrackErrorWithAdditionalParam(ex);
                    ToastUtils.ShowTemporayMessage(Enums.ToastType.Error, "Cant send mail");
                }
            }
        }

        protected override void OnDisappearing()
        {
            // Clearing the flag here means the next ShowItems shows the menu grid instead of the
            // filter.
            Utils.ShowFilter = false;
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hides the navigation bar each time the page appears.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        internal static void OpenTailLog()
        {
            Device.OpenUri(new Uri("https://itunes.apple.com/dk/app/taillog/id947286350?l=da&mt=8"));
        }

        private async Task LoadFilterSettingsOnStart()
        {
            await LoadFilterSettings();
        }
    }
}
