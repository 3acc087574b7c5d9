/*
 * Immutable notification that keeps a portlet's Guid in a readonly field, exposed through
 * PortletId.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    public sealed class PortletShownEvent
    {
        private readonly Guid _portletId;
        public PortletShownEvent(Guid portletId)
        {
            _portletId = portletId;
        }

        public Guid PortletId
        {
            get
            {
                return _portletId;
            }
        }
    }
}
