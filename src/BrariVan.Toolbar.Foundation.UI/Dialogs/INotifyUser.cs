using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    /// <summary>
    /// A dialog view model that asks for the user's attention by flashing its window: a number of
    /// times, until stopped, or stop.
    /// </summary>
    public interface INotifyUser
    {
        event Action<uint> FlashWindow;

        event Action FlashWindowUntilStop;

        event Action StopFlashingWindow;
    }
}
