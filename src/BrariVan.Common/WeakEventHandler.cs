/*
 * Keeps an event handler's method and a weak reference to its target, so that an event source
 * holding this wrapper's Handler does not keep the subscriber alive. Each call to Handler rebuilds
 * a delegate from those two parts.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using System.Reflection;

namespace BrariVan.Common
{
    [DebuggerNonUserCode]
    public sealed class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakEventHandler([NotNull] EventHandler<TEventArgs> callback)
        {
            _method = callback.Method;
            _targetReference = new WeakReference(callback.Target);
        }

        [DebuggerNonUserCode]
        public void Handler(Object sender, TEventArgs e)
        {
            object target = _targetReference.Target;

            if (target != null)
            {
                // Binding the method as Action<object, TEventArgs> works because its parameter
                // list matches the handler's. When the target has been collected, nothing is
                // invoked.
                var action = (Action<Object, TEventArgs>)Delegate.CreateDelegate(typeof(Action<Object, TEventArgs>), target, _method);

                action?.Invoke(sender, e);
            }
        }
    }
}
