namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Window message identifiers. Callers use both the native names and the readable names, so
    /// some messages stand under both.
    /// </summary>
    public enum WindowsMessage : uint
    {
        WM_DESTROY = 0x0002,
        WindowDestroy = WM_DESTROY,
        WM_SIZE = 0x0005,
        Size = WM_SIZE,
        WM_ACTIVATE = 0x0006,
        GetMinMaxInfo = 0x0024,
        WM_WINDOWPOSCHANGING = 0x0046,
        WM_WINDOWPOSCHANGED = 0x0047,
        WM_GETICON = 0x007F,
        WM_SYSCOMMAND = 0x0112,
        SysCommand = WM_SYSCOMMAND,
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_LBUTTONDBLCLK = 0x0203,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONDBLCLK = 0x0206,
        WM_MBUTTONDOWN = 0x0207,
        WM_MBUTTONDBLCLK = 0x0209,
        WM_XBUTTONDOWN = 0x020B,
        WM_XBUTTONDBLCLK = 0x020D,
        WM_MOVING = 0x0216,
        WM_ENTERSIZEMOVE = 0x0231,
        EnterSizeMove = WM_ENTERSIZEMOVE,
        WM_EXITSIZEMOVE = 0x0232,
        ExitSizeMove = WM_EXITSIZEMOVE,
    }
}
