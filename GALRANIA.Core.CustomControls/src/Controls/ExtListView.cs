using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// List view used for menus and detail lists.
    /// </summary>
    public class ExtListView : ListView
    {
    }
}
