/*
 * Describes a plain Java app to the toolbar. The runtime version and path are taken from its base
 * details into JavaAppLaunchDetails. The overrides fix its type and progress kind and say which
 * toolbar features it supports.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// A Java app run on the runtime its details name; unlike PackagedJavaApp it has no package to
    /// repair.
    /// </summary>
    public class JavaApp : ToolbarApp, IJavaApp
    {
        public JavaApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
            : base(baseDetails, toolbarDirectoriesProvider)
        {
            JavaAppLaunchDetails = new JavaAppLaunchDetails(baseDetails.RuntimeVersion, baseDetails.RuntimePath);
        }

        public IJavaAppLaunchDetails JavaAppLaunchDetails { get; }

        public override AppType Type => AppType.Java;
        public override ProgressType ProgressType => ProgressType.JavaAppLaunch;
        public override bool CanRepairApp => false;
        public override bool SupportCustomLocations => false;
        public override bool SupportsLaunchOnStartup => true;
        public override bool SupportsSecondaryLogin => true;

        public override void Accept(ILaunchableVisitor visitor)
        {
            // Calling Visit with the static type JavaApp selects the visitor's overload for this
            // class.
            visitor.Visit(this);
        }
    }
}
