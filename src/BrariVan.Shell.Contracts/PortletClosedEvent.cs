/*
 * Immutable notification that carries the Guid of one portlet.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    public sealed class PortletClosedEvent
    {
        public PortletClosedEvent(Guid portletId)
        {
            PortletId = portletId;
        }

        public Guid PortletId { get; private set; }
    }
}
