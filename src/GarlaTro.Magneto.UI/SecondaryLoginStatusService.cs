/*
 * Holds the secondary login state and raises StateChanged only when a different object is
 * assigned; comparison is by reference, so an equal but new DTO still raises.
 */
using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI;

internal class SecondaryLoginStatusService : ISecondaryLoginStatusService {
    private SecondaryLoginStatusDto? _state;

    public SecondaryLoginStatusDto State {
        get => _state;

        set {
            if (!ReferenceEquals(_state, value)) {
                _state = value;
                StateChanged(value);
            }
        }
    }

    public event Action<SecondaryLoginStatusDto> StateChanged = _ => { };
}
