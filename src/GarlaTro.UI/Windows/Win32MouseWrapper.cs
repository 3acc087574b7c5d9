using System;
using System.Windows;
using System.Windows.Input;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Windows;

/// <summary>
/// Reads the physical button state at the time of the call, independent of the thread's message
/// queue.
/// </summary>
internal sealed class Win32AsyncMouseWrapper : Win32MouseWrapper
{
    private readonly IWindowsApi _windowsApi;

    public Win32AsyncMouseWrapper(IWindowsApi windowsApi)
    {
        _windowsApi = windowsApi;
    }

    /// <summary>
    ///     Determines whether the specified mouse button is pressed.
    /// </summary>
    /// <param name="key">
    ///     Which mouse button to test.
    /// </param>
    /// <returns>
    ///     Indicates whether the specified mouse button is pressed.
    /// </returns>
    protected override MouseButtonState GetButtonState(VirtualKeys key)
        => _windowsApi.GetAsyncKeyState(key).IsPressed ? MouseButtonState.Pressed : MouseButtonState.Released;
}

/// <summary>
/// Forwards to the WPF Mouse class except for button state, which subclasses read through native
/// key-state calls.
/// </summary>
internal abstract class Win32MouseWrapper : IMouseWrapper
{
    #region IMouseWrapper Members

    /// <summary>
    ///     Determines whether the specified mouse button is pressed.
    /// </summary>
    /// <param name="key">
    ///     Which mouse button to test.
    /// </param>
    /// <returns>
    ///     Indicates whether the specified mouse button is pressed.
    /// </returns>
    protected abstract MouseButtonState GetButtonState(VirtualKeys key);

    public IInputElement DirectlyOver => Mouse.DirectlyOver;

    public IInputElement Captured => Mouse.Captured;

    public Cursor OverrideCursor
    {
        get => Mouse.OverrideCursor;
        set => Mouse.OverrideCursor = value;
    }

    public MouseButtonState LeftButton => GetButtonState(VirtualKeys.LeftButton);

    public MouseButtonState RightButton => GetButtonState(VirtualKeys.RightButton);

    public MouseButtonState MiddleButton => GetButtonState(VirtualKeys.MiddleButton);

    public MouseButtonState XButton1 => GetButtonState(VirtualKeys.XButton1);

    public MouseButtonState XButton2 => GetButtonState(VirtualKeys.XButton2);

    /// <summary>
    /// False when no presentation source currently receives mouse input.
    /// </summary>
    public Boolean IsActive => Mouse.PrimaryDevice.ActiveSource != null;

    public Boolean Capture(IInputElement element) => Mouse.Capture(element);

    public Boolean Capture(IInputElement element, CaptureMode captureMode) => Mouse.Capture(element, captureMode);

    public Int32 GetIntermediatePoints(IInputElement relativeTo, Point[] points) 
        => Mouse.GetIntermediatePoints(relativeTo, points);

    public Boolean SetCursor(Cursor cursor) => Mouse.SetCursor(cursor);

    public Point GetPosition(IInputElement relativeTo) => Mouse.GetPosition(relativeTo);

    public void Synchronize() => Mouse.Synchronize();

    public void UpdateCursor() => Mouse.UpdateCursor();
        
    #endregion
}
    
/// <summary>
/// Reads button state as of the last message this thread took from its queue, so it stays
/// consistent with the input being processed.
/// </summary>
internal sealed class Win32SyncMouseWrapper : Win32MouseWrapper
{
    private readonly IWindowsApi _windowsApi;

    public Win32SyncMouseWrapper(IWindowsApi windowsApi)
    {
        _windowsApi = windowsApi;
    }

    /// <summary>
    ///     Determines whether the specified mouse button is pressed.
    /// </summary>
    /// <param name="key">
    ///     Which mouse button to test.
    /// </param>
    /// <returns>
    ///     Indicates whether the specified mouse button is pressed.
    /// </returns>
    protected override MouseButtonState GetButtonState(VirtualKeys key)
        => _windowsApi.GetKeyState(key).IsPressed ? MouseButtonState.Pressed : MouseButtonState.Released;
}
