/*
 * Platform contract to measure text at a named font size and report screen size.
 */
using Xamarin.Forms;

namespace GALRANIA.Core.Common.Interfaces
{
    public interface ITextMeasuring
    {
        double CalculateWidth(string text, NamedSize fontSize);
        double CalculateHeight(string text, NamedSize fontSize);
        double ScreenSizeInInches();
        Size ScreenSizeInFormPixels();
    }
}
