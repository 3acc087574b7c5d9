using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// The secondary login's last known state; StateChanged tells of each change.
/// </summary>
public interface ISecondaryLoginStatusService {
    SecondaryLoginStatusDto State { get; set; }

    event Action<SecondaryLoginStatusDto> StateChanged;
}
