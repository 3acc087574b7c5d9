/*
 * Carries one window event type together with the ids of the windows it applies to. The single-id
 * constructor wraps its id in a one-element array, while the array constructor rejects null.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class WindowEventStreamUnit
    {
        public WindowEventStreamUnit(string windowId, WindowEventType eventType)
        {
            WindowIds = new [] { windowId };
            EventType = eventType;
        }

        public WindowEventStreamUnit(string[] windowIds, WindowEventType eventType)
        {
            if(windowIds == null)
                throw new ArgumentNullException(nameof(windowIds));

            WindowIds = windowIds;
            EventType = eventType;
        }

        public string[] WindowIds { get; }
        public WindowEventType EventType { get; }
    }
}
