using System;
using GarlaTro.UI.WinAPI;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Describes browser ui event.
    /// </summary>
    public class WebBrowserUiEvent
    {
        /// <summary>
        /// Gets or sets windows message.
        /// </summary>
        public WindowsMessage WindowsMessage { get; set; }

        /// <summary>
        /// Gets or sets timestamp.
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets or sets target.
        /// </summary>
        public IntPtr Target { get; set; }

        /// <summary>
        /// Gets dto.
        /// </summary>
        /// <returns>Dto.</returns>
        public WebBrowserUiEventDto ToDto()
        {
            // The message is sent as its underlying int value. Both sides must therefore agree on
            // the numeric values of WindowsMessage.
            return new WebBrowserUiEventDto
            {
                Timestamp = this.Timestamp,
                Target = this.Target,
                WindowsMessage = (int)this.WindowsMessage
            };
        }

        /// <summary>
        /// Gets string representation.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // WindowsMessage is left out of this representation, and only the target handle and
            // timestamp are shown.
            return $"{nameof(Target)}: {Target}, {nameof(Timestamp)}: {Timestamp}";
        }
    }
}
