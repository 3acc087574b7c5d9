/*
 * Closing arguments that list the affected portlet Guids and attached window Guids, with a flag
 * that tells a window close from a tab close. Handlers can add messages through the inherited
 * AddMessage.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Shell.Contracts
{
    public class TabOrWindowClosingEventArgs : EventArgsWithMessages
    {
        public TabOrWindowClosingEventArgs(IEnumerable<Guid> portletIds, bool isWindowClosing, IEnumerable<Guid> attachedWindowIds)
        {
            PortletIds = portletIds;
            IsWindowClosing = isWindowClosing;
            AttachedWindowIds = attachedWindowIds;
        }

        public IEnumerable<Guid> PortletIds { get; private set; }

        public bool IsWindowClosing { get; private set; }

        public IEnumerable<Guid> AttachedWindowIds { get; private set; }
    }
}
