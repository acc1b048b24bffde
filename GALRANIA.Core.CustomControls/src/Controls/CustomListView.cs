using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// List view of the flight list (pull to refresh, row taps).
    /// </summary>
    public class CustomListView : ListView
    {
    }
}
