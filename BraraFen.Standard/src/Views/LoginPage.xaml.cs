/*
 * Builds the login screen, whose look depends on whether the view model reports stored
 * credentials: with them the page gets the navigation-bar colour and a visible logout button,
 * without them a white background and an empty toolbar. Credentials reach the view model's
 * ProcessLoginButtonAsync from three places: the password field's Completed event, the login
 * button, and the demo button with fixed values. Logout removes four stored settings and makes a
 * fresh login page the app root. The platform safe area is turned off, and top padding is
 * recomputed from the insets on each size change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Setting;
using BraraFen.Standard.Helper;
using CommonStatic = GALRANIA.Core.Common.HelperClasses.CommonStatic;
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using VSThreading = Microsoft.VisualStudio.Threading;
using Microsoft.AppCenter.Analytics;

namespace BraraFen.Standard.Views
{
    /// <summary>
    /// Login page
    /// </summary>
    public partial class LoginPage : BaseContentPage
    {
        /// <summary>
        /// view model
        /// </summary>
        private readonly LoginPageViewModel loginViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public LoginPage()
        {
            // Any exception while building the page is reported through
            // TrackErrorWithAdditionalParam and not rethrown, so the page can still appear half
            // set up.
            try
            {
                Analytics.TrackEvent("Login page visited.");
                this.InitializeComponent();

                // The same view model is both the binding source and the target of every login
                // call below.
                this.loginViewModel = ViewModelLocator.LoginPageViewModel;
                this.BindingContext = this.loginViewModel;

                // Return in the username field moves focus to the password field, and return in
                // the password field submits the login.
                this.txtUsername.Completed += this.TxtUsername_Completed;
                this.txtPassword.Completed += this.TxtPassword_Completed;
                
                if (this.loginViewModel.LoadCredentials)
                {
                    this.HandleShowToolBar();
                    BackgroundColor = (Color)Application.Current.Resources["nav_bar_color"];
                }
                else
                {
                    this.BackgroundColor = Color.White;
                    this.ToolbarItems.Clear();
                }

                // GlobalInstance makes the dependency service hand back one shared instance
                // instead of creating a new one.
                var getAppVersion = DependencyService.Get<IAppVersion>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
                
                // With all flags proportional, 0.5, 0.5 centres the label, 0.7 gives it 70% of the
                // layout width and 1 the full height.
                AbsoluteLayout.SetLayoutBounds(this.labelVersion, new Rectangle(0.5, 0.5, 0.7, 1));
                AbsoluteLayout.SetLayoutFlags(this.labelVersion, Xamarin.Forms.AbsoluteLayoutFlags.All);

                this.imageInfoPanel.Padding = new Thickness(
                    0, 0,
                    CommonStatic.Instance.GetMediumHeight, 0);

                // Only position and height are proportional, so the width is absolute: with a
                // medium height of 20 it is 300 + 40 = 340, covering the 20-unit right padding set
                // above.
                AbsoluteLayout.SetLayoutBounds(
                    this.imageInfoPanel,
                    new Rectangle(
                        0.5, 0.5,
                        300 + CommonStatic.Instance.GetMediumHeight * 2,
                        1));
                AbsoluteLayout.SetLayoutFlags(
                    this.imageInfoPanel,
                    Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);

                this.labelVersion.Text = $"{AppResource.version} {getAppVersion.GetAppVersionBuild()}";

                // Because the bar and the iOS safe area are both off, OnSizeAllocated supplies the
                // top inset itself.
                NavigationPage.SetHasNavigationBar(this, false);
                this.On<iOS>().SetUseSafeArea(false);
            }
            catch (Exception e)
            {
                e.TrackErrorWithAdditionalParam();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Clearing first keeps repeated appearances from stacking status-bar effects.
                this.Effects.Clear();
                // Text is dark only when this page is the sole page on the stack (count 1). It is
                // light once pushed over another page.
                this.Effects.Add(new StatusBarEffect()
                {
                    IsDarkText = this.Navigation.NavigationStack.Count < 2
                });
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only the top inset is applied. Left, right and bottom padding stay 0.
            var safeArea = On<iOS>().SafeAreaInsets();
            this.Padding = new Thickness(0, safeArea.Top, 0, 0);
        }

        private void TxtPassword_Completed(object sender, EventArgs e)
        {
            var factory = new VSThreading.JoinableTaskFactory(new VSThreading.JoinableTaskContext());
            // The login runs without being awaited, so the handler returns at once.
            factory.RunAsync(async () =>
            {
                await this.loginViewModel.ProcessLoginButtonAsync(this.txtUsername.Text, this.txtPassword.Text);
            });
        }

        private void TxtUsername_Completed(object sender, EventArgs e)
        {
            this.txtPassword.Focus();
        }

        public void ButtonDemo_Click(object sender, EventArgs e)
        {
            var factory = new VSThreading.JoinableTaskFactory(new VSThreading.JoinableTaskContext());
            factory.RunAsync(async () =>
            {
                // Fixed demo credentials are sent in place of the field text.
                await this.loginViewModel.ProcessLoginButtonAsync("AAADEMO", "<demo-password>");
            });
        }

        public void Button_Click(object sender, EventArgs e)
        {
            var factory = new VSThreading.JoinableTaskFactory(new VSThreading.JoinableTaskContext());
            factory.RunAsync(async () =>
            {
                await this.loginViewModel.ProcessLoginButtonAsync(this.txtUsername.Text, this.txtPassword.Text);
            });
        }

        /// <summary>
        /// The page hides the navigation bar, so the logout action is shown on the page itself.
        /// </summary>
        private void HandleShowToolBar()
        {
            this.btnLogout.IsVisible = true;
        }

        private void ButtonLogout_Click(object sender, EventArgs e)
        {
            // Removing these keys clears the saved password and the quick-login, logged-in and
            // flight-list flags before the root is reset.
            AppSetting.Instance.Remove(CommonConstants.PasswordKey);
            AppSetting.Instance.Remove(CommonConstants.QuickLoginKey);
            AppSetting.Instance.Remove(CommonConstants.IsLoginedInKey);
            AppSetting.Instance.Remove(CommonConstants.FlightListRetrievedKey);
            this.ToolbarItems.Clear();
            (Application.Current as App).SetRootPage("LoginPage");
        }
    }
}
