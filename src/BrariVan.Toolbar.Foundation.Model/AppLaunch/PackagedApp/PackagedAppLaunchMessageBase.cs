/*
 * Captures, at construction, the package location, working directory and run options that a
 * packaged app's launcher needs, and hands out package details read from that location.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp
{
    /// <summary>
    /// Launch message of a packaged app: the package is the one at the launched location, else
    /// the app's default package; attached apps run under the toolbar's job object.
    /// </summary>
    internal abstract class PackagedAppLaunchMessageBase : LaunchMessage, IPackagedAppLaunchMessage
    {
        private readonly IPackageLocation _packageLocation;
        private readonly string _workingDir;

        protected PackagedAppLaunchMessageBase(IPackagedApp app, LaunchParameters parameters)
            : base(app, parameters)
        {
            // A named location that is missing or is not a package location falls back to the
            // default. The result may still be null, which the details tolerate.
            _packageLocation = app.GetLocation(parameters.LocationName) as IPackageLocation ?? app.DefaultPackageLocation;
            _workingDir = parameters.WorkingDir;
            // Both flags are read from the app once, so later changes to the app do not reach this
            // message.
            RunUnderToolbarJobObject = app.IsAttachedApp;
            IsChecksumVerificationNecessary = app.IsChecksumVerificationNecessary;
        }

        public bool RunUnderToolbarJobObject { get; }

        public bool IsChecksumVerificationNecessary { get; }

        public IPackagedAppLaunchDetails GetLaunchDetails()
        {
            // Builds a new details object on every call, reading the location's values at that
            // moment.
            return new PackagedAppLaunchDetails(_packageLocation, _workingDir);
        }

        private sealed class PackagedAppLaunchDetails : IPackagedAppLaunchDetails
        {
            public PackagedAppLaunchDetails(IPackageLocation location, string workingDir)
            {
                // With no location, every package field is null and only WorkingDir is set.
                PackageVerificationInfo = location?.PackageVerificationInfo;
                PackageVersion = location?.PackageVersion;
                PackageCustomParameters = location?.CustomParameters;
                ExecutableName = location?.ExecutableName;
                PackageUrl = location?.Url;
                WorkingDir = workingDir;
            }

            public PackageVerificationInfo PackageVerificationInfo { get; }

            public string PackageVersion { get; }

            public string PackageCustomParameters { get; }

            public string ExecutableName { get; }

            public string PackageUrl { get; }

            public string WorkingDir { get; }
        }
    }
}
