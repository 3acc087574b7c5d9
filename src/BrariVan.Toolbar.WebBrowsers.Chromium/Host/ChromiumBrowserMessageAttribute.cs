namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host
{
    using System;

    /// <summary>
    /// Provides an identifier for WebChromiumBrowser messages for further processing.
    /// </summary>
    public sealed class ChromiumBrowserMessageAttribute : Attribute
    {
        /// <summary>
        /// The initializing constructor.
        /// </summary>
        /// <param name="name">The message name to represent.</param>
        public ChromiumBrowserMessageAttribute(string name)
        {
            // Name is assigned only here. Without an AttributeUsage, the defaults apply: the
            // attribute can go on any element, once per element, and is inherited.
            Name = name;
        }

        /// <summary>
        /// Returns the message name to represent.
        /// </summary>
        public string Name { get; private set; }
    }
}
