/*
 * Describes a desktop shell bundle as a .NET app with its own app type. It turns off launch on
 * startup, secondary login, custom locations and single-window mode, and it exposes the metadata
 * of its default package location. JSON serialization is opt-in, so only members marked for it are
 * written.
 */
using Newtonsoft.Json;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Represents application that can launch
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class DesktopShellBundleApp : DotNetApp, IDesktopShellBundleApp
    {
        public DesktopShellBundleApp(
            IAppDetails baseDetails,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider)
                : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        public override AppType Type => AppType.DesktopShellBundle;
        public override bool SupportsLaunchOnStartup => false;
        public override bool SupportsSecondaryLogin => false;
        public override bool SupportCustomLocations => false;
        /// <summary>
        /// Gives an empty string when there is no default package location or its metadata is null.
        /// </summary>
        public string Metadata => DefaultPackageLocation?.Metadata ?? string.Empty;
        public override bool IsSingleWindow => false;
    }
}
