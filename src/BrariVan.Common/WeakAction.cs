/*
 * Stores a callback's method and a weak reference to its target, so the callback does not keep the
 * target object alive.
 */
using System;
using JetBrains.Annotations;
using System.Reflection;

namespace BrariVan.Common
{
    public sealed class WeakAction<T>
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakAction([NotNull] Action<T> callback)
        {
            _method = callback.Method;
            _targetReference = new WeakReference(callback.Target);
        }


        public void Handler(T param)
        {
            // The strong local copy keeps the target alive for the rest of the call; once the
            // target has been collected, Handler does nothing.
            object target = _targetReference.Target;

            if (target != null)
            {
                var action = (Action<T>) Delegate.CreateDelegate(typeof(Action<T>), target, _method);

                action?.Invoke(param);
            }
        }
    }
}
