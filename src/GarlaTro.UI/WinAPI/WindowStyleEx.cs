namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Extended window styles, stored at <see cref="WindowLongParamIndex.GWL_EXSTYLE"/>.
    /// </summary>
    public enum WindowStyleEx : uint
    {
        WS_EX_TOOLWINDOW = 0x00000080,
    }
}
