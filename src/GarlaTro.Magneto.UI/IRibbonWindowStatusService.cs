using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// The ribbon window's availability, set by the workspace service and watched by windows and tab regions.
    /// </summary>
    public interface IRibbonWindowStatusService
    {
        RibbonWindowAvailabilityStatus Status { get; set; }

        event Action<RibbonWindowAvailabilityStatus> StatusChanged;
    }
}
