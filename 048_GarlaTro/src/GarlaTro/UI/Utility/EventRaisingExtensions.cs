using System;

namespace GarlaTro.UI.Utility
{
    /// <summary>
    /// Raises an event of the object it is called on, with that object as the sender; an event with
    /// no handlers is skipped.
    /// </summary>
    public static class EventRaisingExtensions
    {
        public static void RaiseEvent(this object sender, EventHandler handler, EventArgs arguments)
        {
            handler?.Invoke(sender, arguments);
        }

        public static void RaiseEvent<TEventArgs>(this object sender, EventHandler<TEventArgs> handler, TEventArgs arguments)
        {
            handler?.Invoke(sender, arguments);
        }
    }
}
