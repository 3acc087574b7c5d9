/*
 * Immutable result of a background preload: whether the next start should run from the new
 * execution directory, the manifest version reached, and the copied toolbar package version, which
 * is null when none was copied.
 */
namespace BrariVan.Toolbar.Model.ToolbarUpdater;

public sealed class ToolbarRestartSettings
{
	public ToolbarRestartSettings(bool useNewFolder, string newManifestVersion, string? targetToolbarPackageVersion = null)
	{
		UseNewFolder = useNewFolder;
		NewManifestVersion = newManifestVersion;
		TargetToolbarPackageVersion = targetToolbarPackageVersion;
	}
	
	public bool UseNewFolder { get; }
	public string NewManifestVersion { get; }
	public string? TargetToolbarPackageVersion { get; }

	public override string ToString() => $"{nameof(UseNewFolder)}: {UseNewFolder}, {nameof(NewManifestVersion)}: {NewManifestVersion}, {nameof(TargetToolbarPackageVersion)}: {TargetToolbarPackageVersion}";
}
