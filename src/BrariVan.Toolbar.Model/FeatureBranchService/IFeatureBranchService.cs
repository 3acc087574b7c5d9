/*
 * Contract for listing available feature branches and launching a chosen branch version or the
 * active version. It also reports the current branch and raises an event when branches change.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.FeatureBranchService;

public interface IFeatureBranchService
{
	event Action FeatureBranchesChanged;
	List<string> GetAvailableFeatures();
	Task LaunchSpecificVersion(string featureBranchVersion);
	Task LaunchActiveVersion();
	string CurrentFeatureBranch { get; }
	/// <summary>
	/// Derives a single version string from a sequence of package locations.
	/// </summary>
	string GetFeatureBranchManifestVersion(IEnumerable<IPackageLocation> manifestVersions);
}
