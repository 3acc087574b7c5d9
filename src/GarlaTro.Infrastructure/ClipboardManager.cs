namespace GarlaTro.Infrastructure
{
    #region Using Directives

    using System.Windows;

    using BrariVan.Infrastructure.Contracts;

    #endregion

    /// <summary>
    ///   Represents a class designed to work with global clipboard
    /// </summary>
    internal sealed class ClipboardManager : IClipboardManager
    {
        #region Implementation of IClipboardManager

        /// <summary>
        /// Sets the specified text to the global clipboard
        /// </summary>
        /// <param name="text">Text to set</param>
        public void SetText(string text)
        {
            // Clipboard.SetText throws for null text and requires an STA thread.
            Clipboard.SetText(text);
        }

        /// <summary>
        /// Sets the specified data object to the global clipboard
        /// </summary>
        /// <param name="data">Data object to set</param>
        public void SetDataObject(object data)
        {
            // Without the copy flag the data stays on the clipboard only while this process runs.
            Clipboard.SetDataObject(data);
        }
        #endregion
    }
}
