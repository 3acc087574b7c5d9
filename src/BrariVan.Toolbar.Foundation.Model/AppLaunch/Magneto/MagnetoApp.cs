/*
 * Describes an app opened as a desktop shell entry point of a Magneto bundle. At construction it
 * turns the app details into one immutable MagnetoAppLaunchDetails, and it declares itself a
 * DesktopShellEntryPoint that reports desktop-shell launch progress.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation.Model.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// A desktop shell entry point of a bundle that supports workspaces, launched in a Magneto
    /// window. Like DesktopShellApp it has no custom locations, launch on startup or repair.
    /// </summary>
    public class MagnetoApp : ToolbarApp, IMagnetoApp
    {
        /// <summary>
        /// Uses the details' desktop shell entry point key; subclasses can pass another key through
        /// the protected constructor.
        /// </summary>
        public MagnetoApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
            : this(baseDetails, toolbarDirectoriesProvider, baseDetails.DesktopShellEntryPointKey)
        {
        }

        protected MagnetoApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider, string entryPointKey)
            : base(baseDetails, toolbarDirectoriesProvider)
        {
            // Only a Maximized initial window state counts as maximized; every other state passes
            // false.
            MagnetoAppLaunchDetails = new MagnetoAppLaunchDetails(entryPointKey, baseDetails.DesktopShellBundleAppKey,
                baseDetails.WindowWidth, baseDetails.WindowHeight, baseDetails.InitialWindowState == AppInitialWindowState.Maximized,
                baseDetails.IsPopup, baseDetails.ApplyDefaultSizeOnLaunch, baseDetails.ApplyDefaultLayoutOnLaunch, baseDetails.WorkspaceDetails);
        }

        public IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }

        public override bool SupportCustomLocations => false;
        public override bool SupportsLaunchOnStartup => false;
        /// <summary>
        /// Secondary login is the one capability here that is switched on.
        /// </summary>
        public override bool SupportsSecondaryLogin => true;
        public override bool CanRepairApp => false;

        public override AppType Type => AppType.DesktopShellEntryPoint;
        public override ProgressType ProgressType => ProgressType.DesktopShellAppLaunch;

        /// <summary>
        /// Double dispatch: the visitor's overload for this static type handles the app.
        /// </summary>
        public override void Accept(ILaunchableVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
