/*
 * List cell that shows its Text in a single Label inside a StackLayout, built once in the
 * constructor.
 */
using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// Menu row showing its Text.
    /// </summary>
    public class MenuCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuCell));

        public MenuCell()
        {
            var label = new Label();
            // Bound with source this, so the label follows Text and not the cell's BindingContext.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            View = new StackLayout { Children = { label } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
