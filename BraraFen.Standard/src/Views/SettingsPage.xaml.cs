/*
 * Builds the settings page: it reads a stored "IsIcaoFullName" flag from secure storage into a
 * toggle, turns on a switch for each connected app the helper reports, and keeps the flag toggle
 * disabled while the phone or tablet flight list panel is busy. Changing the flag stores the new
 * value and asks that panel to refresh. Flipping an app switch adds or removes the app named by
 * the switch's ClassId.
 */
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Models;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.ConnectedApps;
using Microsoft.AppCenter.Analytics;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPage" /> class
        /// </summary>
        public SettingsPage()
        {
            // Any exception during setup is logged in the catch below and the constructor still
            // returns, so the steps after the failing one are skipped.
            try
            {
                Analytics.TrackEvent("Setting page visited");
                InitializeComponent();

                Title = AppResource.settings;
                CustomNavigationPage.SetTitlePosition(this, CustomNavigationPage.TitleAlignment.Center);
                CustomNavigationPage.SetTitleColor(this, Color.White);
                CustomNavigationPage.SetBarBackground(this, (Color)Xamarin.Forms.Application.Current.Resources["nav_bar_color"]);

                var isIcaoFullName = false;
                // The stored string is read by blocking on Result; a missing value or any text
                // other than "true" or "false" (any case) makes TryParse fail and leaves the flag
                // false.
                bool.TryParse(Task.Run(async () => { return (await SecureStorage.GetAsync("IsIcaoFullName")); }).Result, out isIcaoFullName);

                // Runs on this (main) thread without being awaited, so app switches may turn on
                // after the page is shown; a failure in it is logged when it ends.
                _ = InitialAppSwitchesAsync().ContinueWith(task => Utils.TrackErrorWithAdditionalParam(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
                IsIcaoFullNameToggle.IsToggled = isIcaoFullName;

                // Only phone and tablet idioms wire the busy tracking; on any other idiom the
                // toggle keeps its default enabled state.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // The current busy state is applied first, then the handler is assigned;
                    // assigning the delegate replaces any handler set earlier, such as one from a
                    // previous SettingsPage.
                    ChangeToggle(FlightListPage.Current.PanelFlightList.IsBusy);
                    FlightListPage.Current.PanelFlightList.IsBusyChanged = new Action<bool>(IsFlightsPanelBusyChanged);
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    ChangeToggle(TabletMainPage.Current.PanelFlightList.IsBusy);
                    TabletMainPage.Current.PanelFlightList.IsBusyChanged = new Action<bool>(IsFlightsPanelBusyChanged);
                }
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
            }
        }
        #endregion

        #region Private methods

        private void IsFlightsPanelBusyChanged(bool isBusy)
        {
            ChangeToggle(isBusy);
        }

        private void ChangeToggle(bool isBusy)
        {
            IsIcaoFullNameToggle.IsEnabled = !isBusy;
            // When not busy, the thumb uses the same nav_bar_color resource as the navigation bar
            // background.
            IsIcaoFullNameToggle.ThumbColor = isBusy ? Color.LightGray : (Color)Xamarin.Forms.Application.Current.Resources["nav_bar_color"];
        }

        private async void SwitchToggled(object sender, ToggledEventArgs e)
        {
            var isIcaoFullName = false;
            // Reads the stored value the same way as the constructor, with a missing or
            // unparseable value counting as false.
            bool.TryParse(Task.Run(async () => { return (await SecureStorage.GetAsync("IsIcaoFullName")); }).Result, out isIcaoFullName);

            // Storage is written and a refresh run only when the new value differs from the stored
            // one; toggling to the value already stored does nothing.
            if (isIcaoFullName != e.Value)
            {
                // e.Value + string.Empty yields "True" or "False", which bool.TryParse reads back
                // later.
                await SecureStorage.SetAsync("IsIcaoFullName", e.Value + string.Empty);

                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // Reloads the flight list so it reflects the new setting, using the page's
                    // BaseCancellationToken.
                    FlightListPage.Current.PanelFlightList.HandleRefreshClicked(true, null, false, BaseCancellationToken);
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    TabletMainPage.Current.PanelFlightList.HandleRefreshClicked(true, null, false, BaseCancellationToken);
                }
            }
        }

        private async void AppSwitchToggled(object sender, ToggledEventArgs e)
        {
            // The switch's ClassId is used as the app name passed to the helper.
            var appName = (((Switch)sender).ClassId);

            if (e.Value == true)
            {
                await ConnectedAppsHelper.AddApp(appName);
            }
            else
            {
                await ConnectedAppsHelper.RemoveApp(appName);
            }
        }

        private async Task InitialAppSwitchesAsync()
        {
            var connectedApps = await ConnectedAppsHelper.GetAll();
            // A null list leaves every app switch as it is.
            if (connectedApps != null)
            {
                foreach (var app in connectedApps)
                {
                    // Each recognised name turns its switch on; unlisted names are ignored, and
                    // this method never turns a switch off.
                    switch (app)
                    {
                        case "Lido mPilot™":
                            LidomPilotToggle.IsToggled = true;
                            break;

                        case "TailLog®":
                            TailLogToggle.IsToggled = true;
                            break;

                        case "Garmin Pilot™":
                            GarminToggle.IsToggled = true;
                            break;

                        case "Guru2 Business":
                            Guru2BusinessToggle.IsToggled = true;
                            break;

                        case "Guru2 Regional":
                            Guru2RegionalToggle.IsToggled = true;
                            break;

                        case "Guru2 A3xx":
                            Guru2A3xxxToggle.IsToggled = true;
                            break;

                        case "Guru2 PC-X":
                            Guru2PcXToggle.IsToggled = true;
                            break;

                        case "Guru2 B7x7-MD":
                            Guru2B7x7MDToggle.IsToggled = true;
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
