/*
 * Passes the given sender and arguments to the handlers through the base list's RaiseEvent.
 */
using System;

namespace BrariVan.Common
{
    public class WeakHandlerList : WeakHandlerListBase<EventHandler>
    {
        public void RaiseEvent(object sender, EventArgs args)
        {
            RaiseEvent(handler => handler(sender, args));
        }
    }
}
