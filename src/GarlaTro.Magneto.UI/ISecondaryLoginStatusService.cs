using System;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// The secondary login state the toolbar last sent, watched by the Magneto windows.
    /// </summary>
    public interface ISecondaryLoginStatusService
    {
        SecondaryLoginStatusDto State { get; set; }

        event Action<SecondaryLoginStatusDto> StateChanged;
    }
}
