/*
 * One-time signal: only the first TryFire call succeeds and runs the handlers subscribed by then,
 * and handlers added afterwards run at once instead of being stored. One lock guards the flag and
 * the handler list, and handlers are always invoked outside it.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Events
{
    public class OneShotEvent
    {
        private readonly object _lock = new object();
        private event Action FiredInternal = () => { };

        public event Action Fired
        {
            add
            {
                var justFireHandler = false;
                lock (_lock)
                {
                    if (WasFired)
                    {
                        justFireHandler = true;
                    }
                    else
                    {
                        FiredInternal += value;
                    }
                }

                // A late subscriber is called here, on the subscribing thread and outside the
                // lock, so it cannot block other callers of this object.
                if (justFireHandler)
                {
                    value();
                }
            }

            remove
            {
                lock (_lock)
                {
                    FiredInternal -= value;
                }
            }
        }

        public bool WasFired { get; private set; }

        public bool TryFire()
        {
            Action firedHandler;
            lock (_lock)
            {
                if (WasFired)
                {
                    return false;
                }

                WasFired = true;
                // The handler list is copied under the lock, so later subscribe or unsubscribe
                // calls do not change which handlers this firing runs.
                firedHandler = FiredInternal;
            }

            if (firedHandler != null)
            {
                firedHandler();
            }

            return true;
        }
    }
}
