using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.NavigationService
{
    /// <summary>
    /// Navigation page whose bar is styled by each page: title position, title colour and bar
    /// background are attached to the page for the platform renderer to read.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        public enum TitleAlignment
        {
            Start,
            Center,
            End
        }

        public static readonly BindableProperty TitlePositionProperty =
            BindableProperty.CreateAttached("TitlePosition", typeof(TitleAlignment), typeof(CustomNavigationPage), TitleAlignment.Start);

        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(CustomNavigationPage), Color.Default);

        public static readonly new BindableProperty BarBackgroundProperty =
            BindableProperty.CreateAttached("BarBackground", typeof(Color), typeof(CustomNavigationPage), Color.Default);

        public CustomNavigationPage(Page root) : base(root)
        {
        }

        public static void SetTitlePosition(BindableObject view, TitleAlignment value) => view.SetValue(TitlePositionProperty, value);

        public static void SetTitleColor(BindableObject view, Color value) => view.SetValue(TitleColorProperty, value);

        public static void SetBarBackground(BindableObject view, Color value) => view.SetValue(BarBackgroundProperty, value);
    }
}
