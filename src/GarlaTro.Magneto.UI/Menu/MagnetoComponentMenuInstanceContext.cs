/*
 * Pairs a menu model change tracker with the UI component that owns it. The tracker is handed out
 * only through Synchronized, which runs the caller's delegate while holding a lock private to this
 * instance, so delegates from different threads never work on the tracker at the same time.
 */
using System;
using GarlaTro.Magneto.UI.Menu.MenuViewPart;

namespace GarlaTro.Magneto.UI.Menu
{
    internal sealed class MagnetoComponentMenuInstanceContext : IMagnetoComponentMenuInstanceContext
    {
        private readonly IMagnetoMenuModelChangeTracker _changeTracker;
        private readonly BrariVan.Shell.Core.Modularity.IUiComponent _owningComponent;
        private readonly object _sync = new object();

        public MagnetoComponentMenuInstanceContext(IMagnetoMenuModelChangeTracker changeTracker, BrariVan.Shell.Core.Modularity.IUiComponent owningComponent)
        {
            _changeTracker = changeTracker;
            _owningComponent = owningComponent;
        }

        public BrariVan.Shell.Core.Modularity.IUiComponent OwningComponent => _owningComponent;

        public void Synchronized(Action<IMagnetoMenuModelChangeTracker> changeAction)
        {
            lock (_sync)
            {
                changeAction(_changeTracker);
            }
        }

        /// <summary>
        /// Works like the Action overload, but returns the delegate's result, which is computed
        /// while the lock is still held.
        /// </summary>
        public T Synchronized<T>(Func<IMagnetoMenuModelChangeTracker, T> changeAction)
        {
            lock (_sync)
            {
                return changeAction(_changeTracker);
            }
        }
    }
}
