/*
 * Adapts System.WeakReference to IWeakReference<T>. Initialize must be called before Target or
 * IsAlive, which guard against a missing reference; Initialize returns the adapter so creation and
 * setup can be chained.
 */
using System;

namespace BrariVan.Common.Finalization
{
    internal class WeakReferenceAdapter<T> : IWeakReference<T>
        where T : class
    {
        private WeakReference _weakReference;

        public T Target
        {
            get
            {
                Guard.IsNotNull(_weakReference);
                // Returns null once the target has been collected.
                return (T)_weakReference.Target;
            }
        }

        public bool IsAlive
        {
            get
            {
                Guard.IsNotNull(_weakReference);
                return _weakReference.IsAlive;
            }
        }

        public IWeakReference<T> Initialize(T target)
        {
            Guard.ArgumentIsNotNull(target, nameof(target));

            // A short weak reference; it reports the target dead once it is collected, and calling
            // Initialize again points the adapter at a new target.
            _weakReference = new WeakReference(target);

            return this;
        }
    }
}
