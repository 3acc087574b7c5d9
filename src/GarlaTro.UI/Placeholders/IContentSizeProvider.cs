namespace GarlaTro.UI.Placeholders
{
    using System;
    using System.Windows;

    /// <summary>
    /// Provides information about a content size.
    /// </summary>
    public interface IContentSizeProvider
    {
        /// <summary>
        /// Notifies about <see cref="ContentSize"/> changes.
        /// </summary>
        event EventHandler ContentSizeChanged;

        /// <summary>
        /// Gets a content size.
        /// </summary>
        Size ContentSize { get; }
    }
}
