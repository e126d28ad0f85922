// Stand-in for the Prism.Forms package: EventToCommandBehavior, which runs a command when an event of its element fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    // Follows its element's BindingContext so that Command can bind to the view model. The command gets the
    // property at EventArgsParameterPath (e.g. "Item") of the event arguments, or the arguments themselves.
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// Unlike Prism's EventToCommandBehavior, this stub has no CommandParameter or
        /// EventArgsConverter, which Prism checks first, so the command can only get the event
        /// arguments or the value at EventArgsParameterPath.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        static readonly MethodInfo s_onEvent = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));

        VisualElement _element;
        EventInfo _event;
        Delegate _handler;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// EventName is a plain property here and cannot be bound, whereas in Prism it is a
        /// bindable property.
        /// </summary>
        public string EventName { get; set; }

        public string EventArgsParameterPath { get; set; }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException("No event '" + EventName + "' on " + bindable.GetType().Name + ".");
            _handler = s_onEvent.CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            BindingContext = null;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _element?.BindingContext;
        }

        void OnEvent(object sender, EventArgs eventArgs)
        {
            object parameter = eventArgs;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                foreach (var name in EventArgsParameterPath.Split('.'))
                    parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
            }
            var command = Command;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
