using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// Whether a ribbon window may be opened now; StatusChanged tells of each change.
/// </summary>
public interface IRibbonWindowStatusService {
    RibbonWindowAvailabilityStatus Status { get; set; }

    event Action<RibbonWindowAvailabilityStatus> StatusChanged;
}
