namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// Delegate passed to SetWinEventHook to be called when an Out-Of-Context win event occurs.
    /// </summary>
    /// <param name="winEventHookHandle">The WinEvent handle returned by SetWinEventHook.</param>
    /// <param name="eventType">Specifies the event that occurred.</param>
    /// <param name="windowHandle">A handle to the window that generates the event.</param>
    /// <param name="idObject">The object identifier.</param>
    /// <param name="idChild">The child identifier.</param>
    /// <param name="eventThreadId">The identifier of the thread that causes the event.</param>
    /// <param name="eventTimeInMilliseconds">The time, in milliseconds, that the event was generated.</param>
    public delegate void WinEventDelegate(
        IntPtr winEventHookHandle,
        WinEvents eventType,
        IntPtr windowHandle,
        WinEventObjectId idObject,
        int idChild,
        uint eventThreadId,
        uint eventTimeInMilliseconds);
}
