namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Virtual key codes passed to the key state queries.
    /// </summary>
    public enum VirtualKeys
    {
        LeftButton = 0x01,
        RightButton = 0x02,
        MiddleButton = 0x04,
        XButton1 = 0x05,
        XButton2 = 0x06,
    }
}
