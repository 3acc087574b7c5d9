namespace BrariVan.Infrastructure.Contracts
{
    /// <summary>
    /// Represents clipboard access.
    /// </summary>
    public interface IClipboardManager
    {
        /// <summary>
        /// Sets the data in the specified text into the clipboard.
        /// </summary>
        void SetText(string text);

        /// <summary>
        /// Sets the clipboard to the specified data.
        /// </summary>
        void SetDataObject(object data);
    }
}
