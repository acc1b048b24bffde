/*
 * Bootstraps the Xamarin.Forms application and picks its first page. The constructor stores the
 * host assembly, captures the synchronization context, measures sample text into shared layout
 * values, runs StartUp.Intialize and then maps page keys to page types on the navigation service.
 * OnStart blocks until the API service is initialized, then shows either the login page or the
 * main page, depending on stored quick-login settings, connectivity and the login result. Start
 * and resume both copy the operating system theme into ThemeHelper.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.Interfaces;
using BraraFenForms.Helper;
using BraraFen.Standard.Helper;
using CommonStatic = GALRANIA.Core.Common.HelperClasses.CommonStatic;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.Views;
using BraraFen.Standard.Views.FlightDetials;
using Microsoft.VisualStudio.Threading;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace BraraFen.Standard
{
    public partial class App : Application
    {
        #region Variables

        public static double ScreenWidth;
        public static Assembly ParentAssembly;
        #endregion

        public static INavigationService NavigationService { get; private set; }

        public App(Assembly assembly)
        {
            InitializeComponent();
            ParentAssembly = assembly;
            // Hands ThreadHelper the synchronization context of the thread running this
            // constructor.
            ThreadHelper.Init(SynchronizationContext.Current);
            ScreenWidth = CommonStatic.Instance.ScreenWidth;

            // Handle when your app receives a push notifaction  
            MessagingCenter.Subscribe<App, string>(this, "PushNotification", (sender, arg) =>
            {
                ToastUtils.ShowTemporayMessage(GALRANIA.Core.Common.Keys.Enums.ToastType.Informative, arg);
            });

            // StartUp.Intialize must run before RegisterPages, which resolves the navigation
            // service from StartUp._containerAutoFac. IntiateApp uses only DependencyService, so
            // its place here does not depend on the container.
            IntiateApp();
            StartUp.Intialize();
            RegisterPages();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The service endpoints are resolved before the first login.
            new JoinableTaskFactory(new JoinableTaskContext()).Run(() => StartUp._containerAutoFac.Resolve<IApiServices>().Intialize());
            // Runs after the blocking Run above, so any login below uses an API service that has
            // finished initializing.
            IntiateRootPage();

            var theme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();

            SetTheme(theme);
        }

        protected override void OnResume()
        {
            base.OnResume();

            var airportsPage = AirportsPage.Current;
            // Re-centres the airports page only if it exists and IsAfterSettings is set. The
            // returned task is not awaited, so resume continues at once.
            if (airportsPage != null && airportsPage.IsAfterSettings)
            {
                AirportsPage.Current.MoveToCurrentPositionOrDefaultAsync();
            }

            var theme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();

            SetTheme(theme);
        }

        private static void SetTheme(Theme theme)
        {
            // Any theme other than Dark is stored as the Light string.
            ThemeHelper.SystemTheme = theme == Theme.Dark ? Theme.Dark.ToString() : Theme.Light.ToString();
        }

        private void IntiateRootPage()
        {
            // The page stays LoginPage unless an online login succeeds, or the device is offline
            // with a stored username and password.
            string pageName = "LoginPage";
            if (AppSetting.Instance.GetValueOrDefault(CommonConstants.QuickLoginKey, false))
            {
                var username = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null);
                var password = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.PasswordKey, null);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
                        {
                            var apiService = scope.Resolve<IApiServices>();
                            // Blocks this method until the login call completes, so the root page
                            // can be chosen from its result.
                            var result = new JoinableTaskFactory(new JoinableTaskContext()).Run(async () => await apiService.Login(username, password));
                            // A null result shows a toast and keeps the stored settings, so quick
                            // login is tried again on the next start.
                            if (result == null)
                            {
                                ToastUtils.ShowTemporayMessage(GALRANIA.Core.Common.Keys.Enums.ToastType.Error, "Server Error ");
                            }
                            else if (result.Message != null && result.Message.Contains("Invalid Username or Password"))
                            {
                                // After a rejected login, the password, quick-login flag,
                                // logged-in flag and flight-list flag are removed. With
                                // QuickLoginKey gone, the next start takes the else branch below.
                                // The username is kept. Any other failing code falls through every
                                // branch without changing settings.
                                AppSetting.Instance.Remove(CommonConstants.PasswordKey);
                                AppSetting.Instance.Remove(CommonConstants.QuickLoginKey);
                                AppSetting.Instance.Remove(CommonConstants.IsLoginedInKey);
                                AppSetting.Instance.Remove(CommonConstants.FlightListRetrievedKey);
                            }
                            else if (result.Code == WebApiErrorCode.Success)
                            {
                                // On success, the raw SOAP client is logged in with the same
                                // credentials before the main page is shown.
                                BrarafenRawSoap.GetInstance().Login(username, password);
                                pageName = "MasterDetialMainPage";
                            }
                        }
                    }
                }
                else
                {
                    // Offline, the stored credentials are trusted without any server check, and
                    // the main page opens.
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                        pageName = "MasterDetialMainPage";
                }
            }
            else
            {
                // With quick login off or missing, the logged-in flag is reset to false.
                AppSetting.Instance.AddOrUpdateValue(CommonConstants.IsLoginedInKey, false);
            }

            SetRootPage(pageName);
        }

        private static void RegisterPages()
        {
            // The keys configured here are the names that SetRootPage and IntiateRootPage pass in.
            NavigationService = StartUp._containerAutoFac.Resolve<INavigationService>();
            NavigationService.Configure("FlightListPage", typeof(FlightListPage));
            NavigationService.Configure("MasterDetialMainPage", typeof(MasterDetialMainPage));
            NavigationService.Configure("LoginPage", typeof(LoginPage));
            NavigationService.Configure("FlightDetialsMain", typeof(FlightDetialsMain));
            NavigationService.Configure("HelpPage", typeof(HelpPage));
            NavigationService.Configure("AboutPage", typeof(AboutPage));
            NavigationService.Configure("TabletMainPage", typeof(TabletMainPage));
            NavigationService.Configure("FlightMapPage", typeof(FlightMapPage));
            NavigationService.Configure("FlightSummaryPage", typeof(FlightSummaryPage));
            NavigationService.Configure("MenuPage", typeof(MenuPage));
            NavigationService.Configure("FilingMessagesPage", typeof(FilingMessagesPage));
            NavigationService.Configure("FilingActionsPage", typeof(FilingActionsPage));
            NavigationService.Configure("DateTimePickerPage", typeof(DateTimePickerPage));
            NavigationService.Configure("AirportsPage", typeof(AirportsPage));
            NavigationService.Configure("RoutesPage", typeof(RoutesPage));
            NavigationService.Configure("FlightWatchPage", typeof(FlightWatchPage));
            NavigationService.Configure("SettingsPage", typeof(SettingsPage));
            NavigationService.Configure("NotamsPage", typeof(NotamsPage));
            NavigationService.Configure("WXPage", typeof(WXPage));
        }

        public void SetRootPage(string rootPageName)
        {
            // The cast requires the resolved INavigationService to be a ViewNavigationService; any
            // other implementation throws InvalidCastException here.
            MainPage = ((ViewNavigationService)NavigationService).SetRootPage(rootPageName);
        }

        private static void IntiateApp()
        {
            var myMeasuring = DependencyService.Get<ITextMeasuring>();
            var multiply = PlatformSpecialRequirment.GetTextHightInGrid();
            // Heights come from the measured height of a sample string times a platform
            // multiplier. Widths are measured unscaled.
            CommonStatic.SmallHeight = myMeasuring.CalculateHeight("ASDFW", NamedSize.Small) * multiply;
            CommonStatic.Instance.MediumHeight = myMeasuring.CalculateHeight("ASDFW", NamedSize.Medium) * multiply;
            CommonStatic.Instance.PicTailWidth = myMeasuring.CalculateWidth("Tail:  ", NamedSize.Small);
            // The width is measured from the current date and time, formatted the way list rows
            // format dates.
            CommonStatic.Instance.DateTimeFormattedWidth = myMeasuring.CalculateWidth(CommonStatic.GetFormatedDateTime(DateTime.Now), NamedSize.Small);
            // GetDetailsHeight is (MediumHeight + 1.3 × medium font size + 3 × SmallHeight) scaled
            // by 1.2 on tablets and 1.6 elsewhere. Example: with 20, 16 and 15 the sum is 20 +
            // 20.8 + 45 = 85.8, giving 102.96 on a tablet and 137.28 on other devices.
            if (Device.Idiom == TargetIdiom.Tablet)
                CommonStatic.Instance.GetDetailsHeight = (CommonStatic.Instance.MediumHeight + CommonStatic.LabelFontSize(NamedSize.Medium) * 1.3 + CommonStatic.SmallHeight * 3) * 1.2;
            else
                CommonStatic.Instance.GetDetailsHeight = (CommonStatic.Instance.MediumHeight + CommonStatic.LabelFontSize(NamedSize.Medium) * 1.3 + CommonStatic.SmallHeight * 3) * 1.6;
        }

        public static async Task SleepAsync(int ms)
        {
            // Only wraps Task.Delay, so the caller resumes after ms milliseconds without blocking
            // a thread.
            await Task.Delay(ms);
        }
    }
}
