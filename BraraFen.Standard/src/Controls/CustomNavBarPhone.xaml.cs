/*
 * A phone top bar that wires three tappable areas to three different consumers: the filter icon
 * runs a bound command, the refresh icon raises an event, and the test-mode label hands taps to
 * the resolved mode-switcher service. That service calls back into CallbackMode, which flips the
 * global test-mode flag, updates the label and then runs TestModeChangeAction. The constructor
 * must set the icon state and label text itself because bindable defaults never fire change
 * callbacks, and the refresh icon's visibility is kept in step with whether RefreshClicked has any
 * subscriber.
 */
using System;
using System.Windows.Input;
using Autofac;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Controls
{
    /// <summary>
    /// Top bar of the phone pages: title, filter icon (enabled while IsFilterActive), refresh icon
    /// (shown once someone handles RefreshClicked) and the test-mode label that the mode switcher
    /// listens to, as in CustomNavBar.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavBarPhone : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomNavBarPhone), null,
                propertyChanged: (b, o, n) => ((CustomNavBarPhone)b).lblTitle.Text = (string)n);

        /// <summary>
        /// Defaults to true, so the filter starts usable; the callback dims and disables the icon
        /// on later changes.
        /// </summary>
        public static readonly BindableProperty IsFilterActiveProperty =
            BindableProperty.Create(nameof(IsFilterActive), typeof(bool), typeof(CustomNavBarPhone), true,
                propertyChanged: (b, o, n) => ((CustomNavBarPhone)b).SetFilterIcon((bool)n));

        public static readonly BindableProperty FilterCommandProperty =
            BindableProperty.Create(nameof(FilterCommand), typeof(ICommand), typeof(CustomNavBarPhone));

        /// <summary>
        /// Resolved once per bar from the Autofac container in StartUp; the bar then registers
        /// CallbackMode as its CallBack.
        /// </summary>
        private readonly IModeSwitcher _modeSwitcherService;
        /// <summary>
        /// Backing delegate for the custom RefreshClicked accessors, which also drive the refresh
        /// icon's visibility.
        /// </summary>
        private EventHandler _refreshClicked;

        /// <summary>
        /// Run after every test-mode toggle, once the label already shows the new state, so the
        /// owner can react, for example by reloading.
        /// </summary>
        public System.Action TestModeChangeAction;

        public CustomNavBarPhone()
        {
            InitializeComponent();
            // The default of true never reaches SetFilterIcon through the property callback, so it
            // is applied here.
            SetFilterIcon(IsFilterActive);
            SetTestModeText();

            _modeSwitcherService = StartUp._containerAutoFac.Resolve<IModeSwitcher>();
            _modeSwitcherService.CallBack = CallbackMode;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Whether the filter icon can be tapped; the list switches it off while it refreshes.
        /// </summary>
        public bool IsFilterActive
        {
            get => (bool)GetValue(IsFilterActiveProperty);
            set => SetValue(IsFilterActiveProperty, value);
        }

        public ICommand FilterCommand
        {
            get => (ICommand)GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }

        /// <summary>
        /// Adding any handler shows the refresh icon; removing one hides it only when no handler is
        /// left, so the icon is visible exactly while someone listens.
        /// </summary>
        public event EventHandler RefreshClicked
        {
            add
            {
                _refreshClicked += value;
                imgRefresh.IsVisible = true;
            }
            remove
            {
                _refreshClicked -= value;
                imgRefresh.IsVisible = _refreshClicked != null;
            }
        }

        private void SetFilterIcon(bool isActive)
        {
            imgFilter.IsEnabled = isActive;
            // A disabled icon is drawn at 40% opacity to look inactive.
            imgFilter.Opacity = isActive ? 1 : 0.4;
        }

        private void SetTestModeText()
        {
            lblTestMode.Text = UrlSelectorService.IsTestMode ? "Test Mode" : string.Empty;
        }

        /// <summary>
        /// The flag lives on UrlSelectorService, so the flip is global, not per bar; the label is
        /// refreshed before TestModeChangeAction runs so the owner sees a consistent state.
        /// </summary>
        private void CallbackMode()
        {
            UrlSelectorService.IsTestMode = !UrlSelectorService.IsTestMode;
            SetTestModeText();
            TestModeChangeAction?.Invoke();
        }

        private void TestMode_Tapped(object sender, EventArgs e)
        {
            // The service decides whether and when this tap leads to CallbackMode.
            _modeSwitcherService.ClickListener();
        }

        private void FilterIcon_Tapped(object sender, EventArgs e)
        {
            // Runs the command with a null parameter only when the filter is active, a command is
            // bound and it agrees to run.
            if (IsFilterActive && FilterCommand != null && FilterCommand.CanExecute(null))
            {
                FilterCommand.Execute(null);
            }
        }

        private void RefreshIcon_Tapped(object sender, EventArgs e)
        {
            // The bar, not the tapped image, is passed as sender.
            _refreshClicked?.Invoke(this, e);
        }
    }
}
