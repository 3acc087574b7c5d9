namespace GarlaTro.Magneto.UI.MessageBox
{
    using System.Windows;

    using BrariVan.Common;

    /// <summary>
    /// Represents an implementation of the <see cref="IMagnetoClipboard"/> interface.
    /// </summary>
    internal sealed class MagnetoClipboard : IMagnetoClipboard
    {
        /// <summary>
        /// Puts text on the clipboard.
        /// </summary>
        /// <param name="text">The text to copy.</param>
        public void SetText(string text)
        {
            // Null is rejected here instead of being passed on to the WPF clipboard.
            Guard.ArgumentIsNotNull(text, "text");
            Clipboard.SetText(text);
        }
    }
}
