namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>
	/// Represents the content of an unpacked JNLP (Java Network Launching Protocol) package,
	/// including its descriptor and locally-downloaded resources.
	/// </summary>
	public interface IJavaPackage
	{
		/// <summary>
		/// Parsed descriptor that the downloaded resources were resolved from.
		/// </summary>
		IJnlpDto JnlpDto { get; }

		/// <summary>
		/// Local paths of the resources fetched for this package.
		/// </summary>
		string[] DownloadedResources { get; }

		/// <summary>
		/// Folder into which the package was downloaded and unpacked.
		/// </summary>
		string TargetDirectory { get; }
	}
}
