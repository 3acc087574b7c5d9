/*
 * A packaged app that reports itself as a .NET app, picks the .NET launch progress type and sends
 * visitors to their .NET-specific Visit overload. Construction and all other behaviour come from
 * the packaged-app base.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    public class DotNetApp : PackagedAppBase, IDotNetApp
    {
        public DotNetApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
            : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        public override AppType Type => AppType.DotNet;

        public override ProgressType ProgressType => ProgressType.DotNetAppLaunch;

        /// <summary>
        /// Double dispatch: the static type of this selects the visitor overload for .NET apps.
        /// </summary>
        public override void Accept(ILaunchableVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
