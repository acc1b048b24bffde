/*
 * Image whose tap runs Command: the constructor adds a TapGestureRecognizer whose Command is bound
 * to this control's Command, so assigning or rebinding Command later still reaches the tap.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Controls
{
    /// <summary>
    /// Image that runs its Command when tapped.
    /// </summary>
    public class ExtImage : Image
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ExtImage));

        public ExtImage()
        {
            var tap = new TapGestureRecognizer();
            // CommandParameter is never set, so the command receives null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
