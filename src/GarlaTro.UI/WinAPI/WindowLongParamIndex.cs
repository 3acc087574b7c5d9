namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Offsets into the extra window memory read and written by Get/SetWindowLongPtr.
    /// </summary>
    public enum WindowLongParamIndex
    {
        GWL_EXSTYLE = -20,
        ExStyle = GWL_EXSTYLE,
    }
}
