/*
 * Builds the side-menu model: icons, sizes and the version text are worked out once in the
 * constructor, then the six menu entries are made from them. Selecting an entry closes the menu
 * through the master-detail root page and passes the entry's text to MenuPage; the close and
 * tail-log commands take the same routes without the list.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.CustomControls.Controls;
using BraraFen.Standard.Views;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    /// <summary>
    /// Side menu. A chosen entry closes the menu and runs the action MenuPage.SelectedItem holds
    /// for its text.
    /// </summary>
    public class MasterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Each entry carries its own icon size and font size so the row template can bind to the
        /// entry alone.
        /// </summary>
        public class MasterMenuItem
        {
            public string Text { get; set; }

            public ImageSource ImagePath { get; set; }

            public double ImageDesiredSize { get; set; }

            public double LableFontSize { get; set; }
        }

        public MasterPageViewModel()
        {
            HomeImg = ImageSource.FromFile($"{Utils.ImageFolder}home.png");
            CloseImg = ImageSource.FromFile($"{Utils.ImageFolder}close.png");
            TailLogSource = ImageSource.FromFile($"{Utils.ImageFolder}taillog.png");
            // Must be set before MenuList is built, because CreateItem copies this size and
            // LableFontSize into every entry; set later, the entries would keep 0.
            ImageDesiredSize = CommonStatic.Instance.GetMediumHeight * 1.5;
            LableFontSize = CommonStatic.LabelFontSize(NamedSize.Medium);
            IsiPad = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet;
            // The null-conditional call covers a platform with no IAppVersion registered; then, as
            // with an empty version, no version text is shown.
            var appVersion = DependencyService.Get<IAppVersion>()?.GetAppVersion();
            AppVersion = string.IsNullOrEmpty(appVersion) ? string.Empty : $"{AppResource.version} {appVersion}";

            MenuList = new List<MasterMenuItem>
            {
                CreateItem(AppResource.about, "about.png"),
                CreateItem(AppResource.help, "help.png"),
                CreateItem(AppResource.settings, "settings.png"),
                CreateItem(AppResource.share_app, "share.png"),
                CreateItem(AppResource.login_details, "login.png"),
                CreateItem(AppResource.feedback, "feedback.png")
            };

            CloseButton = new Command(() => SetPresented(false));
            ItemSelected = new Command<MasterMenuItem>(HandleItemSelected);
            // Passes MenuPage.OpenTailLog directly, so the tail-log button does not close the menu
            // first.
            TailLogClickedButton = new Command(MenuPage.OpenTailLog);
        }

        public ImageSource HomeImg { get; }

        public ImageSource CloseImg { get; }

        public ImageSource TailLogSource { get; }

        public double ImageDesiredSize { get; }

        public double LableFontSize { get; }

        public bool IsiPad { get; }

        public string AppVersion { get; }

        public List<MasterMenuItem> MenuList { get; }

        public ICommand CloseButton { get; }

        public ICommand ItemSelected { get; }

        public ICommand TailLogClickedButton { get; }

        /// <summary>
        /// Copies the current size values into the entry, so later changes to them would not reach
        /// existing entries.
        /// </summary>
        private MasterMenuItem CreateItem(string text, string image)
        {
            return new MasterMenuItem
            {
                Text = text,
                ImagePath = ImageSource.FromFile($"{Utils.ImageFolder}{image}"),
                ImageDesiredSize = ImageDesiredSize,
                LableFontSize = LableFontSize
            };
        }

        /// <summary>
        /// The list clears its selection after each choice, which comes back here as a null item.
        /// </summary>
        private void HandleItemSelected(MasterMenuItem item)
        {
            if (item == null)
            {
                return;
            }

            // The menu is closed before the chosen action runs.
            SetPresented(false);
            MenuPage.SelectedItem(new MenuCell { Text = item.Text });
        }

        /// <summary>
        /// Does nothing unless the main page is a NavigationPage whose root is a
        /// MasterDetialMainPage.
        /// </summary>
        private static void SetPresented(bool value)
        {
            if (Application.Current.MainPage is NavigationPage navigationPage && navigationPage.RootPage is MasterDetialMainPage page)
            {
                page.IsPresented = value;
            }
        }
    }
}
