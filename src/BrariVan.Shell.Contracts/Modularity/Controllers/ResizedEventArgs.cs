using System;
using System.Windows;

namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Provides the view desired content size.
    /// </summary>
    public sealed class ResizedEventArgs :
        EventArgs
    {
        /// <summary>
        /// Returns a new <see cref="ResizedEventArgs"/> type.
        /// </summary>
        /// <param name="desiredContentSize">The desired view content size.</param>
        /// <param name="canExceedContentSize">Indicates that view can exceed the desired size.</param>
        public ResizedEventArgs(Size desiredContentSize, bool canExceedContentSize)
        {
            // The size is taken as given; no check for negative or infinite values.
            DesiredContentSize      = desiredContentSize;
            // When true, the view may grow beyond the desired size rather than being held to it.
            CanExceedContentSize    = canExceedContentSize;
        }

        /// <summary>
        /// Gets the desired view content size.
        /// </summary>
        public Size DesiredContentSize { get; private set; }

        /// <summary>
        /// Indicates that view can exceed the desired size.
        /// </summary>
        public bool CanExceedContentSize { get; private set; }
    }
}
