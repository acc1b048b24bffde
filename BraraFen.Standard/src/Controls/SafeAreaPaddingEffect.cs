using Xamarin.Forms;

namespace BraraFen.Standard.Controls
{
    /// <summary>
    /// Pads the element by the device's safe area; the platform effect of the same name does the
    /// padding, and where none is registered the element keeps its own padding.
    /// </summary>
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("BraraFenForms.SafeAreaPaddingEffect")
        {
        }
    }
}
