using System;

namespace BrariVan.Toolbar.UI.Framework.Transitions
{
    /// <summary>
    /// Data of a transition event; the handler signature carries no more than the sender.
    /// </summary>
    public class TransitionEventArgs : EventArgs
    {
    }
}
