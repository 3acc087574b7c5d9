namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// Flags to be passed to the dwFlags parameter of SetWinEventHook.
    /// </summary>
    [Flags]
    public enum SetWinEventHookFlags : uint
    {
        /// <summary>
        /// Flag: Events are sent from the same context (process and thread) as that of the affected window's application.
        /// </summary>
        WINEVENT_INCONTEXT = 0x4,

        /// <summary>
        /// Flag: Event hook should only be active for descendants of the process on which the Handle is called.
        /// </summary>
        WINEVENT_OUTOFCONTEXT = 0x0,

        /// <summary>
        /// Flag: Event hook should not be active for events in the process on which the Handle is callded.
        /// </summary>
        WINEVENT_SKIPOWNPROCESS = 0x2,

        /// <summary>
        /// Flag: Event hook should not be active for the events in the thread on which the Handle is called.
        /// </summary>
        WINEVENT_SKIPOWNTHREAD = 0x1
    }
}
