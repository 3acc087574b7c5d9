/*
 * Describes one event type applied to one or more window ids. The single-id constructor wraps the
 * id in a one-element array. The array constructor rejects null and keeps the array itself.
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
			if (windowIds == null)
			{
				throw new ArgumentNullException(nameof(windowIds));
			}

			WindowIds = windowIds;
			EventType = eventType;
		}

		public string[] WindowIds { get; }

		public WindowEventType EventType { get; }
	}
}
