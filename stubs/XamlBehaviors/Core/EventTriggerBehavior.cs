// Stand-in for Microsoft.Xaml.Interactions.Core.EventTriggerBehavior (XAML Behaviors SDK, not served): runs its actions when the named event fires.
using System;
using System.Reflection;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactions.Core
{
    /// <summary>
    /// Unlike the SDK behavior, this one has no SourceObject, so it always listens on the
    /// associated object. It also does not re-register when EventName changes while attached.
    /// </summary>
    [Windows.UI.Xaml.Markup.ContentProperty(Name = "Actions")]
    public sealed class EventTriggerBehavior : Behavior
    {
        public static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(ActionCollection), typeof(EventTriggerBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTriggerBehavior), new PropertyMetadata("Loaded"));

        private EventInfo _event;
        private Delegate _handler;

        public ActionCollection Actions
        {
            get
            {
                var actions = (ActionCollection)GetValue(ActionsProperty);
                if (actions == null)
                {
                    actions = new ActionCollection();
                    SetValue(ActionsProperty, actions);
                }
                return actions;
            }
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected override void OnAttached()
        {
            _event = AssociatedObject.GetType().GetRuntimeEvent(EventName);
            if (_event == null)
            {
                throw new ArgumentException("No event named " + EventName + " on " + AssociatedObject.GetType().Name);
            }
            var invoke = _event.EventHandlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters();
            var sender = System.Linq.Expressions.Expression.Parameter(parameters[0].ParameterType);
            var args = System.Linq.Expressions.Expression.Parameter(parameters[1].ParameterType);
            var body = System.Linq.Expressions.Expression.Call(
                System.Linq.Expressions.Expression.Constant(this),
                typeof(EventTriggerBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance),
                System.Linq.Expressions.Expression.Convert(sender, typeof(object)),
                System.Linq.Expressions.Expression.Convert(args, typeof(object)));
            _handler = System.Linq.Expressions.Expression.Lambda(_event.EventHandlerType, body, sender, args).Compile();
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            _event?.RemoveEventHandler(AssociatedObject, _handler);
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            Interaction.ExecuteActions(AssociatedObject, Actions, eventArgs);
        }
    }
}
