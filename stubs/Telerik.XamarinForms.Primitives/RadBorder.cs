// Stand-in for Telerik's RadBorder (Telerik.XamarinForms.Primitives): a content view with a border.
// BorderThickness and BorderColor can also be attached to other views, as the app's XAML does.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// Nothing is drawn here. BorderColor, BorderThickness and CornerRadius are only stored,
    /// whereas Telerik's RadBorder paints a border around its content.
    /// </summary>
    public class RadBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius { get; set; }

        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);

        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);

        public static Thickness GetBorderThickness(BindableObject view) => (Thickness)view.GetValue(BorderThicknessProperty);

        public static void SetBorderThickness(BindableObject view, Thickness value) => view.SetValue(BorderThicknessProperty, value);
    }
}
