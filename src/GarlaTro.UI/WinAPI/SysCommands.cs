namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// The wParam of WM_SYSCOMMAND (the low four bits are the system's own).
    /// </summary>
    public enum SysCommands
    {
        SC_MOVE = 0xF010
    }
}
