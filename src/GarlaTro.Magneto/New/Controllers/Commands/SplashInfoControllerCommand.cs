/*
 * Carries the application name, version, icon, brand icon and a snapshot image to the controller
 * visitor as one command whose values cannot change after construction.
 */
using System.Windows.Media;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class SplashInfoControllerCommand : ISplashControllerCommand
    {
        /// <summary>
        /// None of the arguments is guarded, so any of them may arrive as null; only the visitor in
        /// Accept goes through the guard.
        /// </summary>
        public SplashInfoControllerCommand(
            string applicationName,
            string applicationVersion,
            ImageSource applicationIcon,
            ImageSource brandIcon,
            ImageSource snapshot)
        {
            this.ApplicationName = applicationName;
            this.ApplicationVersion = applicationVersion;
            this.ApplicationIcon = applicationIcon;
            this.BrandIcon = brandIcon;
            this.Snapshot = snapshot;
        }

        public string ApplicationName { get; private set; }

        public string ApplicationVersion { get; private set; }

        public ImageSource ApplicationIcon { get; private set; }

        public ImageSource BrandIcon { get; private set; }

        public ImageSource Snapshot { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
