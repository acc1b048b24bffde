/*
 * Sets up the menu page with a resource title, an icon from the shared image folder and a new view
 * model, and clears the list's selection after every pick.
 */
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GALRANIA.Core.CustomControls.Controls;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : BaseContentPage
    {
        public MasterPage()
        {
            InitializeComponent();
            Title = AppResource.main_title;
            IconImageSource = $"{Utils.ImageFolder}menu.png";
            BindingContext = new MasterPageViewModel();
        }

        private void ExtListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same entry be chosen again, since ItemSelected fires
            // only when the selection changes.
            menuList.SelectedItem = null;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
