using System;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Branding bar settings. A null AppSessionTimeout keeps the toolbar default.
    /// </summary>
    public interface IAppBrandbarDto
    {
        /// show time elapsed since last session start. 
        bool TrackTimeout { get; }

        /// Show last access date as a tooltip on branding bar's icon.
        bool ShowLastLoginTime { get; }

        /// if branding bar should be shown
        bool Enabled { get; }

        /// optional. Override Toolbar's default setting
        TimeSpan? AppSessionTimeout { get; }

        /// optional. Add these applications on brandbar
        string[] RelatedAppsKeys { get; }
        
        /// optional. Whenever false, web MIS injection should not be injected for this App.
        bool MisInjectionEnabled { get; }
    }
}
