using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.NavigationService
{
    /// <summary>
    /// Navigation page whose bar is styled by each page: title position, title colour and bar
    /// background are attached to the page and read by the platform renderer.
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

        public static TitleAlignment GetTitlePosition(BindableObject view) => (TitleAlignment)view.GetValue(TitlePositionProperty);

        public static void SetTitlePosition(BindableObject view, TitleAlignment value) => view.SetValue(TitlePositionProperty, value);

        public static Color GetTitleColor(BindableObject view) => (Color)view.GetValue(TitleColorProperty);

        public static void SetTitleColor(BindableObject view, Color value) => view.SetValue(TitleColorProperty, value);

        public static Color GetBarBackground(BindableObject view) => (Color)view.GetValue(BarBackgroundProperty);

        public static void SetBarBackground(BindableObject view, Color value) => view.SetValue(BarBackgroundProperty, value);
    }
}
