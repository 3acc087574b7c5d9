/*
 * Carries a portlet's Guid plus optional state values. A nullable property left null means the
 * event reports nothing for that aspect.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    public class PortletStateEvent
    {
        public PortletStateEvent(Guid portletId)
        {
            PortletId = portletId;
        }

        public Guid PortletId { get; private set; }

        public bool? IsSuspended { get; set; }

        public PortletMode? PortletMode { get; set; }

        public bool? IsSelected { get; set; }

        public bool? IsWindowActive { get; set; }
    }
}
