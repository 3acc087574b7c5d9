// Stand-in for the Microsoft.Xaml.Behaviors library: triggers (TriggerBase, EventTrigger) and the
// actions they invoke (TriggerAction, TriggerAction<T>, TargetedTriggerAction<T>).
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal TriggerAction(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        /// <summary>
        /// Always calls Invoke, because this stub has no IsEnabled property. In the library,
        /// CallInvoke skips an action whose IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A trigger action cannot be attached to more than one object at a time.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {associatedType.Name}.");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>An action on a target; with no other target set, the target is the object it is attached to.</summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction<DependencyObject> where T : class
    {
        /// <summary>
        /// Always the attached object cast with as, so an attached object that is not a T gives
        /// null. The library also honours TargetName and TargetObject, and throws
        /// InvalidOperationException when the resolved target has the wrong type.
        /// </summary>
        protected T Target => AssociatedObject as T;
    }

    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private DependencyObject associatedObject;

        internal TriggerBase()
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        /// <summary>
        /// Runs every action with no preview step. The library first raises PreviewInvoke and runs
        /// no action when a handler sets Cancelling.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A trigger cannot be attached to more than one object at a time.");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
            Actions.Detach();
        }
    }

    /// <summary>Invokes its actions when the attached object raises the event named EventName.</summary>
    public class EventTrigger : TriggerBase
    {
        private Delegate handler;
        private EventInfo subscribedEvent;
        private object source;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        /// <summary>
        /// A plain property with no default that only OnAttached reads: the parameterless
        /// constructor hooks no event, and later changes are ignored. In the library it is a
        /// dependency property that defaults to Loaded and rehooks on change.
        /// </summary>
        public string EventName { get; set; }

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            source = AssociatedObject;
            if (source == null || string.IsNullOrEmpty(EventName))
                return;
            subscribedEvent = source.GetType().GetEvent(EventName);
            if (subscribedEvent == null)
                throw new ArgumentException($"Cannot find an event named \"{EventName}\" on type \"{source.GetType().Name}\".");
            MethodInfo method = typeof(EventTrigger).GetMethod(nameof(OnEventImpl), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(subscribedEvent.EventHandlerType, this, method);
            subscribedEvent.AddEventHandler(source, handler);
        }

        protected override void OnDetaching()
        {
            if (subscribedEvent != null)
                subscribedEvent.RemoveEventHandler(source, handler);
            subscribedEvent = null;
            handler = null;
            source = null;
            base.OnDetaching();
        }

        private void OnEventImpl(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }
    }
}
