/*
 * Bridges a view event to an ICommand. On attach it looks up the event named EventName on the
 * view's runtime type, wraps the private OnEvent in a delegate of that event's handler type and
 * subscribes it; on detach it removes that same delegate. While attached it copies the view's
 * BindingContext, so a Command binding resolves against the view's data. EventName is read only
 * once, in OnAttachedTo, so it must be set before the behavior is attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named EventName. The command gets the
    /// event args, passed through Converter when one is set. The behavior takes the view's binding
    /// context so that Command can be bound.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// Held so the binding-context handler can read the view's current context; cleared on
        /// detach.
        /// </summary>
        private View _view;
        private EventInfo _eventInfo;
        /// <summary>
        /// The delegate subscribed in OnAttachedTo, kept so OnDetachingFrom removes exactly the
        /// handler it added.
        /// </summary>
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            // Copying the context now lets a Command binding resolve at once; the handler below
            // keeps it in step whenever the view's context is later replaced.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // GetRuntimeEvent searches the view's actual runtime type, inherited public events
            // included; an unknown name throws here, before any event delegate is created.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            // GetDeclaredMethod also returns non-public methods, which is how the private OnEvent
            // is reached.
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // An (object, object) method binds to any handler delegate shaped (object, T) with T a
            // reference type, such as EventHandler<ItemTappedEventArgs>.
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _view.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
                return;

            // The converter gets target type object and neither parameter nor culture; without a
            // converter the raw event args become the command parameter.
            var parameter = Converter != null
                ? Converter.Convert(eventArgs, typeof(object), null, null)
                : eventArgs;
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
