using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// Label used by the app's pages and menus.
    /// </summary>
    public class ExtLabel : Label
    {
    }
}
