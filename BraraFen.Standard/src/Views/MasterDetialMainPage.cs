using GALRANIA.Core.CustomControls.NavigationService;
using Xamarin.Forms;

namespace BraraFen.Standard.Views
{
    /// <summary>
    /// Root page after login: the side menu as Master and the flight list (phone) or the tablet
    /// main page as Detail. The filter panel borrows the Master slot; once the panel closes, the
    /// menu is put back so the menu button opens the menu again.
    /// </summary>
    public class MasterDetialMainPage : MasterDetailPage
    {
        public MasterDetialMainPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            Master = new MasterPage();
            Detail = new CustomNavigationPage(Device.Idiom == TargetIdiom.Phone ? (Page)new FlightListPage() : new TabletMainPage());
            // Posted, so whatever reacts to the panel closing (the filter page saves when it
            // disappears) still sees the filter page as Master.
            IsPresentedChanged += (sender, e) =>
            {
                if (!IsPresented && Master is FilterMasterPage)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!IsPresented && Master is FilterMasterPage)
                        {
                            Master = new MasterPage();
                        }
                    });
                }
            };
        }

        public void OpenFilerPage()
        {
            Master = new FilterMasterPage();
            IsPresented = true;
        }
    }
}
