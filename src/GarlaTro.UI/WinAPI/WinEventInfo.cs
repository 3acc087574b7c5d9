/*
 * Holds one window-event callback as an immutable record. The constructor copies every argument
 * into a get-only property, so the event can be passed on after the callback returns.
 */
namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// The arguments of one WinEventDelegate call, as an observable of SetWinEventHook hands them on.
    /// </summary>
    public sealed class WinEventInfo
    {
        public WinEventInfo(IntPtr winEventHookHandle, WinEvents eventType, IntPtr windowHandle, WinEventObjectId idObject,
            int idChild, uint eventThreadId, uint eventTimeInMilliseconds)
        {
            WinEventHookHandle = winEventHookHandle;
            EventType = eventType;
            WindowHandle = windowHandle;
            IdObject = idObject;
            // Zero means the event concerns the object itself rather than one of its child
            // elements.
            IdChild = idChild;
            EventThreadId = eventThreadId;
            EventTimeInMilliseconds = eventTimeInMilliseconds;
        }

        public IntPtr WinEventHookHandle { get; }
        public WinEvents EventType { get; }
        public IntPtr WindowHandle { get; }
        public WinEventObjectId IdObject { get; }
        public int IdChild { get; }
        public uint EventThreadId { get; }
        /// <summary>
        /// Kept as the unsigned value the callback supplies, with no conversion to a date or time
        /// span.
        /// </summary>
        public uint EventTimeInMilliseconds { get; }
    }
}
