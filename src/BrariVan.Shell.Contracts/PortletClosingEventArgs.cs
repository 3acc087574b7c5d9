/*
 * Cancelable event arguments that carry a portlet's Guid; a handler can set the inherited Cancel
 * flag to stop the close.
 */
using System;
using System.ComponentModel;

namespace BrariVan.Shell.Contracts
{
    public class PortletClosingEventArgs : CancelEventArgs
    {
        public PortletClosingEventArgs(Guid portletId)
        {
            PortletId = portletId;
        }

        public Guid PortletId { get; private set; }
    }
}
