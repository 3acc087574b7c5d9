/*
 * Holds the current ribbon window availability status and raises StatusChanged with the new value
 * only when an assignment differs from it. The empty default handler lets the event fire with no
 * subscribers.
 */
using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI;

internal class RibbonWindowStatusService : IRibbonWindowStatusService {
    private RibbonWindowAvailabilityStatus _ribbonWindowAvailabilityStatus;

    public RibbonWindowAvailabilityStatus Status {
        get => _ribbonWindowAvailabilityStatus;
        set {
            if (value != _ribbonWindowAvailabilityStatus) {
                _ribbonWindowAvailabilityStatus = value;
                StatusChanged(value);
            }
        }
    }

    public event Action<RibbonWindowAvailabilityStatus> StatusChanged = _ => { };
}
