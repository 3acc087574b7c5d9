namespace GarlaTro.Magneto.UI.MessageBox
{
    /// <summary>
    /// The clipboard the message box copies its text to.
    /// </summary>
    internal interface IMagnetoClipboard
    {
        void SetText(string text);
    }
}
