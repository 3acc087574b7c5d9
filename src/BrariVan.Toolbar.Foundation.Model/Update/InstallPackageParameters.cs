/*
 * Bundles the online package description with the target install directory as immutable properties
 * set in the constructor; ToString renders both.
 */
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	public class InstallPackageParameters
	{
		public InstallPackageParameters(OnlinePackageInfo onlinePackageInfo, string installDirectoryPath)
		{
			OnlinePackageInfo = onlinePackageInfo;
            InstallDirectoryPath = installDirectoryPath;
		}

		public OnlinePackageInfo OnlinePackageInfo { get; }

        /// Path to installation directory.
        public string InstallDirectoryPath { get; }

        public override string ToString()
		{
			return $"{nameof(OnlinePackageInfo)}: {OnlinePackageInfo}, {nameof(InstallDirectoryPath)}: {InstallDirectoryPath}";
		}
	}
}
