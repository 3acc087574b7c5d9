/*
 * Describes an executable-type toolbar app. It builds on the ToolbarApp base using the app details
 * and the directories provider, fixes the capability flags that callers query, and sends visitors
 * to their executable-specific overload.
 */
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    using BrariVan.Toolbar.Foundation.IO;
    using BrariVan.Toolbar.Foundation.Model.MyApps;
    using Applications.Contracts;
    using Applications.Contracts.AppLaunch.Exe;
    using Applications.Contracts.MyApps;

    public class ExeApp : ToolbarApp, IExeApp
    {
#pragma warning disable CS0414
        private static readonly ILog Log = LogManager.GetLogger<ExeApp>();
#pragma warning restore CS0414

        public ExeApp(IAppDetails baseDetails,
                      IToolbarDirectoriesProvider toolbarDirectoriesProvider)
            : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        /// <summary>
        /// Repair and custom locations are fixed at false for this app type, while launch on
        /// startup and secondary login are fixed at true.
        /// </summary>
        public override bool CanRepairApp
        {
            get
            {
                return false;
            }
        }

        public override bool SupportCustomLocations
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsLaunchOnStartup
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsSecondaryLogin
        {
            get
            {
                return true;
            }
        }

        public override AppType Type
        {
            get
            {
                return AppType.Exe;
            }
        }

        public override ProgressType ProgressType
        {
            get
            {
                return ProgressType.ExeAppLaunch;
            }
        }

        /// <summary>
        /// Double dispatch: passing this as ExeApp lets the visitor pick its executable-app Visit
        /// overload instead of a generic one.
        /// </summary>
        public override void Accept(ILaunchableVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
