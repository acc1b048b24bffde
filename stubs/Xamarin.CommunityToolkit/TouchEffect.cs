// Stand-in for Xamarin.CommunityToolkit's TouchEffect: Command runs when the view is tapped (a tap
// gesture recognizer is attached to carry it), NormalBackgroundColor is applied to the view and
// PressedBackgroundColor is kept for the pressed state.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: OnCommandChanged);

        public static readonly BindableProperty NormalBackgroundColorProperty =
            BindableProperty.CreateAttached("NormalBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default, propertyChanged: OnNormalBackgroundColorChanged);

        /// <summary>
        /// Stored only. Nothing changes the background while the view is pressed, whereas the
        /// toolkit's TouchEffect shows this colour during a press.
        /// </summary>
        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);

        // The tap recognizer added to the view to carry the command.
        private static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("TouchTap", typeof(TapGestureRecognizer), typeof(TouchEffect), null);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);

        public static Color GetNormalBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(NormalBackgroundColorProperty);

        public static void SetNormalBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(NormalBackgroundColorProperty, value);

        public static Color GetPressedBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(PressedBackgroundColorProperty);

        public static void SetPressedBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(PressedBackgroundColorProperty, value);

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view))
                return;
            var tap = (TapGestureRecognizer)view.GetValue(TapProperty);
            if (tap == null)
            {
                tap = new TapGestureRecognizer();
                view.GestureRecognizers.Add(tap);
                view.SetValue(TapProperty, tap);
            }
            tap.Command = (ICommand)newValue;
        }

        private static void OnNormalBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is VisualElement element)
                element.BackgroundColor = (Color)newValue;
        }
    }
}
