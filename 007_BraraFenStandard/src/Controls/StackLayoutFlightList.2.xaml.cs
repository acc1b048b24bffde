using Xamarin.Forms;
namespace BraraFen.Standard.Controls;
public partial class StackLayoutFlightList : StackLayout
{
    /// <summary>
    /// All three are TwoWay, so values set on this control flow back to the bound source; each
    /// change runs its handler to redo layout.
    /// </summary>
    public static BindableProperty HeaderPaddingProperty = BindableProperty.Create(nameof(HeaderPadding), typeof(Thickness), typeof(StackLayoutFlightList), null, BindingMode.TwoWay, propertyChanged: HeaderPaddingChanged);

    public static BindableProperty GridCellPaddingProperty = BindableProperty.Create(nameof(GridCellPadding), typeof(Thickness), typeof(StackLayoutFlightList), null, BindingMode.TwoWay, propertyChanged: GridCellPaddingChanged);

    public static BindableProperty SafeAreaInsetsProperty = BindableProperty.Create(nameof(SafeAreaInsets), typeof(Thickness), typeof(StackLayoutFlightList), null, BindingMode.TwoWay, propertyChanged: SafeAreaInsetsChanged);
}
