/*
 * Carries what is needed to launch one desktop shell entry point: the bundle version as the app
 * version, the entry point and bundle keys copied from the app, and a launch state that is
 * attached later.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppLaunchMessage
        : LaunchMessage, IDesktopShellAppLaunchMessage
    {
        public DesktopShellAppLaunchMessage(IDesktopShellApp app, string bundleVersion, LaunchParameters parameters)
            : base(app, parameters)
        {
            AppVersion = bundleVersion;
            EntryPointKey = app.EntryPointKey;
            EntryPointBundleAppKey = app.BundleAppKey;
        }

        public string EntryPointKey { get; }
        public string EntryPointBundleAppKey { get; }

        public override string AppVersion { get; }

        public IDesktopShellAppLaunchState LaunchState { get; set; }
        /// <summary>
        /// True only once a launch state is attached and its PrepareCompletion task finished
        /// successfully; a null state, or a prepare that is still running, faulted or cancelled,
        /// all give false.
        /// </summary>
        public bool IsLaunchPrepared => LaunchState?.PrepareCompletion.Status == TaskStatus.RanToCompletion;

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
