/*
 * Describes a toolbar app whose launch starts an entry point inside a desktop shell bundle. It
 * takes the bundle app key and entry point key from the base details once, at construction, and
 * fixes its other capabilities through constant overrides. Its Type and ProgressType select the
 * desktop shell entry point launch path and the progress reporting that goes with it.
 */
using System.Reactive;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public sealed class DesktopShellApp : ToolbarApp, IDesktopShellApp
    {
        public DesktopShellApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
           : base(baseDetails, toolbarDirectoriesProvider)
        {
            // Both keys are read once here, so later changes to the details object are not seen;
            // the launch message factory and launch message read these keys from this app.
            BundleAppKey = baseDetails.DesktopShellBundleAppKey;
            EntryPointKey = baseDetails.DesktopShellEntryPointKey;
        }

        public string BundleAppKey { get; }

        public string EntryPointKey { get; }

        public override bool SupportCustomLocations
        {
            get { return false; }
        }

        public override bool SupportsLaunchOnStartup
        {
            get { return false; }
        }

        public override bool SupportsSecondaryLogin
        {
            get { return true; }
        }

        /// <summary>
        /// Due to Shell Client's fake workspace the splashscreen should not be shown
        /// </summary>
        public override bool SkipSplashScreen
        {
            get { return true; }
        }

        public override AppType Type
        {
            get { return AppType.DesktopShellEntryPoint; }
        }

        public override ProgressType ProgressType
        {
            get { return ProgressType.DesktopShellAppLaunch; }
        }

        /// <summary>
        /// Double dispatch calls the visitor's overload for this concrete type, so a visitor can
        /// handle desktop shell apps apart from other launchables.
        /// </summary>
        public override void Accept(ILaunchableVisitor visitor)
        {
            visitor.Visit(this);
        }
            
        protected override void SetDefaultLocation(string defaultLocationName)
        {
            //Do nothing, the default location(s) is set through layout templates and creted as layout file(s).
        }

        public override bool CanRepairApp
        {
            get { return false; }
        }

        public override bool IsSingleWindow
        {
            get { return false; }
        }
    }
}
