namespace GarlaTro.UI.WinAPI
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;

    /// <summary>
    /// Interface representing the functions provided by the win api class.
    /// </summary>
    public interface IWindowsApi
    {
        /// <summary>
        /// Gets the process identifier this object was constructed to handle.
        /// </summary>
        int ProcessId { get; }

        /// <summary>
        /// Sets the specified window's show state.
        /// </summary>
        /// <param name="windowHandle">The pointer to the window.</param>
        /// <param name="option">The option.</param>
        /// <returns>True if the window was previously visible, otherwise false.</returns>
        /// <exception cref="UnmanagedMethodException">If the underlying Windows method returns FALSE.</exception>
        bool ShowWindow(IntPtr windowHandle, WindowShowOption option);

        /// <summary>
        /// Gets a window's boundary rectangle (physical pixels)
        /// </summary>
        /// <param name="windowHandle">The window handle.</param>
        /// <returns>The boundary rectangle of the window.</returns>
        RECT GetWindowRect(IntPtr windowHandle);

        /// <summary>
        /// Lays out, resizes, hides and/or moves child windows
        /// </summary>
        /// <param name="position">specification of position to set</param>
        void SetWindowsPosition(WindowPositionDescriptor position);

        /// <summary>
        /// Sets the windows position using multiple descriptors.
        /// </summary>
        /// <param name="positions">
        /// The positions.
        /// </param>
        void SetWindowsPosition(IList<WindowPositionDescriptor> positions);

        /// <summary>
        /// Sets position, size and rotation of the window.
        /// </summary>
        /// <param name="handle">
        /// Handle of the window.
        /// </param>
        /// <param name="left">
        /// Left position for the window.
        /// </param>
        /// <param name="top">
        /// Top position for the window.
        /// </param>
        void SetWindowLocation(IntPtr handle, int left, int top);

        /// <summary>
        /// Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return until the window procedure has processed the message.
        /// </summary>
        /// <param name="windowHandle">A handle to the window whose window procedure will receive the message.</param>
        /// <param name="message">The message to be sent.</param>
        /// <param name="wparam">Additional message-specific information.</param>
        /// <param name="lparam">Additional message-specific information.</param>
        /// <exception cref="UnmanagedMethodException">If the underlying Windows method returns FALSE.</exception>
        /// <returns>Result returned by Windows. Details are message-specific.</returns>
        IntPtr SendMessage(
            IntPtr windowHandle,
            WindowsMessage message,
            IntPtr wparam,
            IntPtr lparam);

        /// <summary>
        /// Sends a message to a single window in an asynchronous fashion via a ThreadPool task.
        /// </summary>
        /// <remarks>Because the send process is asynchronous and sends via ThreadPool, the sendmessage command will not be sent before a repaint, so it's okay to change the window size.</remarks>
        /// <param name="windowHandle">A handle to the window whose window procedure will receive the message.</param>
        /// <param name="message">The message to be sent.</param>
        /// <param name="wparam">Additional message-specific information.</param>
        /// <param name="lparam">Additional message-specific information.</param>
        /// <param name="data">A stored data that will be passed to the callback.</param>
        /// <param name="callback">An optional callback to invoke after the message has been processed.</param>
        void SendMessage(
            IntPtr windowHandle,
            WindowsMessage message,
            IntPtr wparam,
            IntPtr lparam,
            IntPtr data,
            Action callback);

        /// <summary>
        /// Sends a message to all of the given windows in an asynchronous fashion via a ThreadPool task.
        /// </summary>
        /// <param name="handles">The windows that will receive the message.</param>
        /// <param name="message">The message to be sent.</param>
        /// <param name="wparam">Additional message-specific information.</param>
        /// <param name="lparam">Additional message-specific information.</param>
        /// <param name="data">A stored data that will be passed to the callback.</param>
        /// <param name="callback">An optional callback to invoke after the messages have been processed.</param>
        void SendMessage(
            IEnumerable<IntPtr> handles,
            WindowsMessage message,
            IntPtr wparam,
            IntPtr lparam,
            IntPtr data,
            Action callback);

        /// <summary>
        /// Registers a new window message that can be used to easily communicate between windows.
        /// </summary>
        /// <param name="identifier">A unique identifier for this new message.</param>
        /// <returns>The winapi-passed identifier for this message.</returns>
        WindowsMessage RegisterWindowMessage(string identifier);

        /// <summary>
        /// Duplicates an existing handle from another process.
        /// </summary>
        /// <param name="sourceProcessId">The process id of the process containing our target handle.</param>
        /// <param name="sourceHandle">The handle to duplicate</param>
        /// <returns>A safe handle that wraps the handle acquired from the api.</returns>
        SafeHandle DuplicateHandle(int sourceProcessId, IntPtr sourceHandle);

        /// <summary>
        /// Reads data from a memory mapped file by marshalling the given file handle to a T.
        /// </summary>
        /// <typeparam name="T">The struct to marshal from the binary data in the memory mapped file.</typeparam>
        /// <param name="memoryMappedFileHandle">Handle to the memory mapped file (from DuplicateHandle)</param>
        /// <returns>Structured data copied from the memory mapped file and marshalled to T.</returns>
        T ReadFromMemoryMappedFile<T>(IntPtr memoryMappedFileHandle) where T : struct;

        /// <summary>
        /// Flashes the specified windows' caption using the given flag and flash count.
        /// </summary>
        /// <param name="windowHandle">The window to flash.</param>
        /// <param name="flashCount">The number of times to flash the window - ignored if using FlashTimer flag.</param>
        /// <param name="flashOptions">Flags telling windows how to flash.</param>
        /// <param name="timeout">The number of ms between flashes.</param>
        void FlashWindow(
            IntPtr windowHandle,
            uint flashCount,
            FlashWindowOptions? flashOptions = null,
            uint timeout = 0);

        /// <summary>
        /// Sets a window to be disabled or not
        /// </summary>
        /// <param name="windowHandle">The window to enable or disable.</param>
        /// <param name="isEnabled">True to enable the window and allow input.</param>
        void EnableWindow(IntPtr windowHandle, bool isEnabled);

        /// <summary>
        /// Gets the current position of the mouse on the screen
        /// </summary>
        POINT GetMousePosition();

        /// <summary>
        /// Retrieves the <see cref="Int32"/> value at the specified offset in the extra window memory.
        /// </summary>
        /// <param name="windowHandle">A handle to the window.</param>
        /// <param name="paramIndex">The zero-based byte offset to be retrieved.</param>
        /// <returns>The requested param value.</returns>
        /// <exception cref="InvalidOperationException">Thrown when attempting to retrieve a param index other than extended style.</exception>
        IntPtr GetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex);

        /// <summary>
        /// Replaces the <see cref="Int32"/> value at the given offset in the extra window memory
        /// </summary>
        /// <param name="windowHandle">The window on which to set the extended attribute.</param>
        /// <param name="paramIndex">The zero-based byte offset to be set.</param>
        /// <param name="paramValue">The value.</param>
        /// <returns>The previous param value.</returns>
        IntPtr SetWindowLongPtr(IntPtr windowHandle, WindowLongParamIndex paramIndex, IntPtr paramValue);

        /// <summary>
        /// Changes the owner of a given window.
        /// </summary>
        /// <param name="ownedWindow">The owned window to change.</param>
        /// <param name="owningWindow">The owning window to change to.</param>
        void SetOwner(IntPtr ownedWindow, IntPtr owningWindow);

        /// <summary>
        /// Gets the owner window of a given window.
        /// </summary>
        /// <param name="ownedWindow">The owned window to use.</param>
        /// <returns>The window handle of the owning window.</returns>
        IntPtr GetOwner(IntPtr ownedWindow);

        /// <summary>
        /// Gets the DPI settings for a window
        /// </summary>
        /// <param name="handle">The handle for the window.</param>
        /// <returns>The DPI transform.</returns>
        DeviceTransform GetDeviceTransform(IntPtr handle);

        /// <summary>
        /// Gets a value indicating whether the handled window is currently minimized.
        /// This is NOT ActualVisibility.
        /// </summary>
        /// <param name="handle">The window's handle.</param>
        /// <returns>True if the window is minimized, otherwise false.</returns>
        bool IsWindowMinimized(IntPtr handle);

        /// <summary>
        /// Captures a screenshot of the specified window.
        /// </summary>
        /// <param name="windowHandle">The window to capture the screenshot of.</param>
        /// <returns>A <see cref="SafeHandle"/> to the bitmap data for the screenshot.</returns>
        SafeHandle CaptureWindowScreenshot(IntPtr windowHandle);

        /// <summary>
        /// Converts the given point to DPI aware units.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The DPI point.</returns>
        POINT ConvertFromDpi(POINT point);

        /// <summary>
        /// Converts the given point to device independent units.
        /// </summary>
        /// <param name="point">The DPI point.</param>
        /// <returns>The device independent point.</returns>
        POINT ConvertToDpi(POINT point);

        /// <summary>
        /// Converts the given rectangle to DPI aware units.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <returns>The DPI rectangle.</returns>
        RECT ConvertFromDpi(RECT rectangle);

        /// <summary>
        /// Converts the given rectangle to device independent units.
        /// </summary>
        /// <param name="rectangle">The DPI rectangle.</param>
        /// <returns>The device independent rectangle.</returns>
        RECT ConvertToDpi(RECT rectangle);

        /// <summary>
        /// Posts the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return a result until the window procedure has processed the message.
        /// </summary>
        /// <param name="windowHandle">A handle to the window whose window procedure will receive the message.</param>
        /// <param name="message">The message to be sent.</param>
        /// <param name="wparam">Additional message-specific information.</param>
        /// <param name="lparam">Additional message-specific information.</param>
        /// <returns>True if the message is posted, otherwise false.</returns>
        bool PostMessage(IntPtr windowHandle, WindowsMessage message, IntPtr wparam, IntPtr lparam);

        #region WPF Extensions

        /// <summary>
        /// Converts the given point to DPI aware units.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The DPI point.</returns>
        Point ConvertFromDpi(Point point);

        /// <summary>
        /// Converts the given point to device independent units.
        /// </summary>
        /// <param name="point">The DPI point.</param>
        /// <returns>The device independent point.</returns>
        Point ConvertToDpi(Point point);

        /// <summary>
        /// Converts the given rectangle to DPI aware units.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <returns>The DPI rectangle.</returns>
        Rect ConvertFromDpi(Rect rectangle);

        /// <summary>
        /// Converts the given rectangle to device independent units.
        /// </summary>
        /// <param name="rectangle">The DPI rectangle.</param>
        /// <returns>The device independent rectangle.</returns>
        Rect ConvertToDpi(Rect rectangle);

        /// <summary>
        /// Converts the given size to DPI aware units.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns>The DPI size.</returns>
        Size ConvertFromDpi(Size size);

        #endregion

        /// <summary>
        /// Retrieves information about the specified window's placement on the screen.
        /// </summary>
        /// <param name="windowHandle">The window to check the placement for.</param>
        /// <returns>The window placement object.</returns>
        LogicalWindowPlacement GetWindowPlacement(IntPtr windowHandle);

        /// <summary>
        /// Sets the window placement in the system.
        /// </summary>
        /// <param name="windowHandle">
        /// The window to modify.
        /// </param>
        /// <param name="placement">
        /// The placement information to set.
        /// </param>
        /// <returns>
        /// True if the call succeeded, otherwise false.
        /// </returns>
        bool SetWindowPlacement(IntPtr windowHandle, LogicalWindowPlacement placement);

        /// <summary>
        /// Gets the Z-Order of the specified windows, relative to each other.
        /// </summary>
        /// <param name="hwnds">The Z-Order of the windows in HWND order.</param>
        /// <returns>The z-order indexes for the specified hwnds.</returns>
        int[] GetZOrder(params IntPtr[] hwnds);

        /// <summary>
        /// Sets the size of the specified windows.
        /// </summary>
        /// <param name="handle">The handle to set the size of.</param>
        /// <param name="size">The size to set.</param>
        void SetWindowSize(IntPtr handle, Size size);

        /// <summary>
        /// Sets the rect of the specified window.
        /// </summary>
        /// <param name="handle">The handle of the window.</param>
        /// <param name="rect">The rect for the window.</param>
        void SetWindowRect(IntPtr handle, Rect rect);

        /// <summary>
        /// Gets all child windows of a given parent window pointer.  This should not be passed IntPtr.Zero.
        /// </summary>
        /// <param name="parentWindowPtr">Parent window handle to retrieve child windows for.</param>
        /// <returns>Collection of child window handles.</returns>
        IEnumerable<IntPtr> GetChildWindows(IntPtr parentWindowPtr);

        /// <summary>
        /// Get the parent window for a handle of a child window.
        /// </summary>
        /// <param name="handle">The child window's handle.</param>
        /// <returns>The parent window's handle.</returns>
        IntPtr GetParent(IntPtr handle);

        /// <summary>
        /// Gets the active key state of the specified virtual key.
        /// </summary>
        /// <param name="key">The key to check the state of.</param>
        /// <returns>The key state.</returns>
        VirtualKeyState GetKeyState(VirtualKeys key);

        /// <summary>
        /// Gets the asynchronous key state of the specified virtual key.
        /// </summary>
        /// <param name="key">The key to check the state of.</param>
        /// <returns>The key state.</returns>
        VirtualKeyState GetAsyncKeyState(VirtualKeys key);

        /// <summary>
        /// Gets the window handle that currently has keyboard focus.
        /// </summary>
        /// <returns>The window pointer that has focus.</returns>
        IntPtr GetFocus();

        /// <summary>
        /// Determine whether a window is visible.
        /// </summary>
        /// <param name="handle">The handle to check.</param>
        /// <returns>True if the window is "winapi visible", False otherwise.</returns>
        bool IsWindowVisible(IntPtr handle);

        /// <summary>
        /// Moves a window to the foreground of z-order
        /// </summary>
        /// <param name="windowHandle">The window to bring to the foreground.</param>
        /// <returns>True if the call succeeded, otherwise false.</returns>
        bool BringToFront(IntPtr windowHandle);

        /// <summary>
        /// Shows the specified window without grabbing focus.
        /// </summary>
        /// <param name="windowHandle">The window to show.</param>
        /// <returns>True if the call succeeded, otherwise false.</returns>
        bool ShowInactive(IntPtr windowHandle);

        /// <summary>
        /// Invalidates a window and makes it redraw.
        /// </summary>
        /// <param name="windowHandle">The window to redraw.</param>
        /// <returns>True if the call succeeded, otherwise false.</returns>
        bool InvalidateArea(IntPtr windowHandle);

        /// <summary>
        /// SystemParametersInfo: Gets one of the many SystemParametersInfo as specified by the action then puts it in lpvParam
        /// </summary>
        /// <param name="uAction">The system parameter to retrieve</param>
        /// <param name="uParam">varies depending on uAction</param>
        /// <param name="lpvParam">Output of Requested SystemParameter</param>
        /// <param name="fuWinIni">Further details about how to update</param>
        /// <returns>Int32 value representing SUCCESS (1) or FAILURE (0)</returns>
        int GetSystemParametersInfo(int uAction, int uParam, out int lpvParam, int fuWinIni);

        /// <summary>
        /// SystemParametersInfo: Sets one of the many SystemParametersInfo as specified by the action
        /// </summary>
        /// <param name="uAction">The system parameter to set</param>
        /// <param name="uParam">varies depending on uAction</param>
        /// <param name="lpvParam">New value of SystemParameter</param>
        /// <param name="fuWinIni">Further details about how to update</param>
        /// <returns>Int32 value representing SUCCESS (1) or FAILURE (0)</returns>
        int SetSystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni);

        /// <summary>
        /// Gets the thread windows for this thread as an IEnumerable of IntPtrs
        /// </summary>
        /// <returns>An IEnumerable of IntPtrs which represent the handle of the thread windows.</returns>
        IEnumerable<IntPtr> EnumCurrentThreadWindowsTopToBottom();
    }
}
