using System;
using GarlaTro.Magneto.UI.Magnetism;

namespace BrariVan.Toolbar.UI.Framework.Popups
{
    /// <summary>
    /// Defines a method to listen for specific Windows messages.
    /// </summary>
    public interface IWindowMessageListener
    {
        /// <summary>
        /// Handles the WindowPosChanging message.
        /// </summary>
        /// <param name="windowHandle">The handle to the window.</param>
        /// <param name="windowPos">The new size and position of the window.</param>
        /// <returns>true if the message was handled.</returns>
        bool HandleWindowPosChanging(IntPtr windowHandle, ref WindowPos windowPos);
    }
}
