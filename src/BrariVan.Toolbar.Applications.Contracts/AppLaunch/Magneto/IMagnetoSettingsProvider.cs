using BrariVan.Toolbar.Foundation.Configuration;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto
{
    /// <summary>
    /// Reads Magneto settings; the Task returning members may need async lookups.
    /// </summary>
    public interface IMagnetoSettingsProvider
    {
        string GetMagnetoHostId();

        bool GetMagnetoHideRunningWindowsGroup();

        bool GetIsAutomationEnabled();

        bool GetIsLegacyAppsDebugEnabled();

        /// <summary>
        /// Null when no IPC send timeout is configured.
        /// </summary>
        TimeSpan? GetMagnetoIPCSendTimeout();

        /// <summary>
        /// Gets a value indicating whether multi-process tabs are disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if multi-process tabs are disabled; otherwise, <c>false</c>.
        /// </value>
        Task<bool> AreMultiProcessTabsDisabled();

        /// <summary>
        /// Gets a value indicating whether workspaces are enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if workspaces are enabled; otherwise, <c>false</c>.
        /// </value>
        Task<bool> AreWorkspacesEnabled();

        Task<bool> IsMagnetismEnabled();

        /// <summary>
        /// Whether WADK metadata is validated.
        /// </summary>
        bool EnableWADKMetadataValidation { get; }

        Task<DockManagerMode> GetDockManagerMode();
    }
}
