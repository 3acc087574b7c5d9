/*
 * Holds an enabled flag, true by default, behind a lock and raises StatusChanged only when a set
 * actually changes it.
 */
using System;

namespace GarlaTro.Magneto.UI;

internal class WindowNavigationStatusService : IWindowNavigationStatusService {
    public bool IsEnabled {
        get {
            lock (_isEnabledAccess) {
                return _isEnabled;
            }
        }
        set {
            var isStatusChanged = false;
            lock (_isEnabledAccess) {
                if (value != _isEnabled) {
                    _isEnabled = value;
                    isStatusChanged = true;
                }
            }
            // The event is raised after the lock is released, so handlers never run while it is
            // held.
            if (isStatusChanged) {
                StatusChanged();
            }
        }
    }

    public event Action StatusChanged = () => { };

    private readonly object _isEnabledAccess = new();
    private bool _isEnabled = true;
}
