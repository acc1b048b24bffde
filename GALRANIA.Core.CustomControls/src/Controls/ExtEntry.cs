using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// Entry used by the filter fields.
    /// </summary>
    public class ExtEntry : Entry
    {
    }
}
