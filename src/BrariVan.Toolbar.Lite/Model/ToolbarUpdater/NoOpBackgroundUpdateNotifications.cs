/*
 * Reports that a toolbar restart is never required: IsRestartRequired always returns false with
 * not-required settings, and RestartRequired is never raised here.
 */
using System;
using BrariVan.Toolbar.Model.ToolbarUpdater;

namespace BrariVan.Toolbar.Lite.Model.ToolbarUpdater;

internal sealed class NoOpBackgroundUpdateNotifications : IBackgroundUpdateNotifications
{
    public bool IsRestartRequired(out ToolbarRestartSettings restartSettings)
    {
        restartSettings = new ToolbarRestartSettings(false, "no_version", null);
        return false;
    }

    public event Action<ToolbarRestartSettings> RestartRequired = (settings) => { };

}
