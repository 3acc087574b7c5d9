/*
 * Declares the Win32 entry points in user32, kernel32, gdi32 and imm32 that the wrappers call,
 * together with a few named Win32 constants used with them. Declarations marked SetLastError =
 * true let the caller read the failure code through Marshal.GetLastWin32Error right after the
 * call; for the others that value is not kept. Many of these functions come in pairs: a handle or
 * device context obtained from one must be given back through its counterpart.
 */
namespace GarlaTro.UI.Internal
{
    using System;
    using System.Runtime.InteropServices;
    using GarlaTro.UI.WinAPI;

    /// <summary>
    /// The user32, kernel32, gdi32 and imm32 functions behind <see cref="WindowsApi"/> and <see cref="WinApi"/>.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Callback for EnumChildWindows and EnumThreadWindows: returning false stops the
        /// enumeration, and the delegate must stay reachable until the enumerating call returns.
        /// </summary>
        internal delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        /// <summary>
        /// Index used with GetWindowLong and SetWindowLong to read or change the owner of a
        /// top-level window.
        /// </summary>
        internal const int GWL_HWNDPARENT = -8;
        /// <summary>
        /// Commands for GetWindow: next walks down the Z order, previous walks up, and owner
        /// returns the window's owner.
        /// </summary>
        internal const uint GW_HWNDNEXT = 2;
        internal const uint GW_HWNDPREV = 3;
        internal const uint GW_OWNER = 4;
        /// <summary>
        /// Access right requested from OpenProcess so that handles can be duplicated with
        /// DuplicateHandle.
        /// </summary>
        internal const uint PROCESS_DUP_HANDLE = 0x0040;
        /// <summary>
        /// Raster operation for BitBlt that copies the source pixels unchanged.
        /// </summary>
        internal const uint SRCCOPY = 0x00CC0020;
        /// <summary>
        /// Used as the insert-after window in SetWindowPos or DeferWindowPos, it places the window
        /// at the top of the Z order.
        /// </summary>
        internal static readonly IntPtr HWND_TOP = IntPtr.Zero;

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hwnd, WindowShowOption nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, SizingPositioningFlags flags);

        /// <summary>
        /// Starts a batch of moves; each DeferWindowPos may return a different handle, which must
        /// be passed to the next call, and EndDeferWindowPos applies the whole batch in one step.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr BeginDeferWindowPos(int nNumWindows);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr DeferWindowPos(IntPtr hWinPosInfo, IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, SizingPositioningFlags flags);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool EndDeferWindowPos(IntPtr hWinPosInfo);

        /// <summary>
        /// SendMessage waits until the target window has handled the message; PostMessage only
        /// queues it and returns.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hwnd, WindowsMessage msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool PostMessage(IntPtr hwnd, WindowsMessage msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns the same message id for the same string in every process, so separate processes
        /// can agree on a message.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Returns zero on failure; a nonzero handle must be closed with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Returns a pseudo-handle for the calling process, which does not need to be closed.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        internal static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, IntPtr hSourceHandle, IntPtr hTargetProcessHandle, out IntPtr lpTargetHandle, uint dwDesiredAccess, bool bInheritHandle, DuplicateOptions dwOptions);

        /// <summary>
        /// Returns zero on failure; a mapped view must be released with UnmapViewOfFile.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        /// <summary>
        /// The structure's size field must be filled in before the call.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool FlashWindowEx(ref FlashWindowInfo pwfi);

        [DllImport("user32.dll")]
        internal static extern bool EnableWindow(IntPtr hwnd, bool bEnable);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetCursorPos(out POINT point);

        /// <summary>
        /// GetWindowLongPtr is exported only by 64-bit user32, so the 32-bit and 64-bit entry
        /// points are declared separately and chosen by pointer size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        internal static extern int GetWindowLong32(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", SetLastError = true)]
        internal static extern IntPtr GetWindowLongPtr64(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        internal static extern int SetWindowLong32(IntPtr hwnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        internal static extern IntPtr SetWindowLongPtr64(IntPtr hwnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr GetWindow(IntPtr hwnd, uint uCmd);

        [DllImport("user32.dll")]
        internal static extern bool IsIconic(IntPtr hwnd);

        /// <summary>
        /// Every device context from GetDC or GetWindowDC must be given back with ReleaseDC;
        /// GetWindowDC also covers the window's frame.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        internal static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, DeviceProperty nIndex);

        /// <summary>
        /// A memory device context from CreateCompatibleDC is freed with DeleteDC, and a bitmap
        /// from CreateCompatibleBitmap is freed with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

        /// <summary>
        /// Returns the object that was selected before; it should be selected back before the
        /// device context is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

        [DllImport("gdi32.dll")]
        internal static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, uint rop);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr obj);

        /// <summary>
        /// The structure's length field must be set before GetWindowPlacement or SetWindowPlacement
        /// is called.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetWindowPlacement(IntPtr hwnd, ref NativeWindowPlacement placement);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SetWindowPlacement(IntPtr hwnd, ref NativeWindowPlacement placement);

        [DllImport("user32.dll")]
        internal static extern bool EnumChildWindows(IntPtr hwndParent, EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern bool EnumThreadWindows(uint dwThreadId, EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hwnd);

        /// <summary>
        /// The high bit of the result is set while the key is down; GetKeyState reflects the
        /// thread's message queue, while GetAsyncKeyState reads the state at the moment of the
        /// call.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern short GetKeyState(VirtualKeys key);

        [DllImport("user32.dll")]
        internal static extern short GetAsyncKeyState(VirtualKeys key);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetFocus();

        [DllImport("user32.dll")]
        internal static extern bool IsWindowVisible(IntPtr hwnd);

        [DllImport("user32.dll")]
        internal static extern bool InvalidateRect(IntPtr hwnd, IntPtr rect, bool erase);

        /// <summary>
        /// Two signatures for one entry point: Get receives the value through an out int, Set
        /// passes it in; a nonzero return means success.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        internal static extern int SystemParametersInfoGet(int uAction, int uParam, out int lpvParam, int fuWinIni);

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        internal static extern int SystemParametersInfoSet(int uAction, int uParam, int lpvParam, int fuWinIni);

        /// <summary>
        /// The flags decide what is returned when the window does not intersect any monitor.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, MonitorOptions flags);

        /// <summary>
        /// The structure's size field must be set before the call.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info);

        /// <summary>
        /// The callback delegate must stay referenced for as long as the hook is installed, until
        /// UnhookWinEvent is called with the returned handle.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SetWinEventHook(WinEvents eventMin, WinEvents eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, SetWinEventHookFlags dwFlags);

        [DllImport("user32.dll")]
        internal static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        /// <summary>
        /// Turns off the input method editor for the given thread.
        /// </summary>
        [DllImport("imm32.dll")]
        internal static extern bool ImmDisableIME(int idThread);
    }
}
