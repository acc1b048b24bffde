using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// Cell used for list rows.
    /// </summary>
    public class ExtViewCell : ViewCell
    {
    }
}
