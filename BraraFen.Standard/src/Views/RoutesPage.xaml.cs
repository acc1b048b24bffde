using GALRANIA.Core.Common.Base;
using BraraFen.Standard.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesPage : BaseContentPage
    {
        #region Private fields
        /// <summary>
        /// Set on every size allocation, before the tab menu is resized, so it always matches the
        /// latest width and height.
        /// </summary>
        private OrientationValue _orientation;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesPage" /> class
        /// </summary>
        public RoutesPage()
        {
            InitializeComponent();
            navBar.Title = "Routes";
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// When the view is displayed
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
                BackgroundColor = Color.FromHex("#445C74");
        }

        /// <summary>
        /// Overriding methode OnSizeAllocated
        /// </summary>
        /// <param name="width">The width of the view</param>
        /// <param name="height">The height of the view</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            // A square allocation counts as horizontal, since only width strictly below height is
            // vertical.
            _orientation = width < height ? OrientationValue.Portrait : OrientationValue.Landscape;
            GridSizeChange(width, height);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// The change of the size of the grid
        /// </summary>
        private void GridSizeChange(double width, double height)
        {
            // The base allocation is done here rather than in the override, so it still runs on
            // every resize, ahead of the icon size change.
            base.OnSizeAllocated(width, height);
            if (_orientation == OrientationValue.Portrait)
            {
                // Portrait gives the tab menu larger icons, 56 against 46 in landscape.
                tabMenu.ImageSize = 56;
            }
            else
            {
                tabMenu.ImageSize = 46;
            }
        }
        #endregion
    }
}
