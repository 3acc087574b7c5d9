/*
 * Exposes restart-required state both as an event and as a poll that returns the restart settings
 * through an out parameter.
 */
using System;

namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
	public interface IBackgroundUpdateNotifications
	{
		event Action< ToolbarRestartSettings > RestartRequired;
		bool IsRestartRequired( out ToolbarRestartSettings restartSettings );
	}
}
