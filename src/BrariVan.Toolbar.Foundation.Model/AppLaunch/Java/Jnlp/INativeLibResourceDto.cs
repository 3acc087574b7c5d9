namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>
	/// This element is similar to a jar element in that it is used to specify a
	/// physical native library needed to launch the application.
	/// </summary>
	/// https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#CDEJEGGG
	public interface INativeLibResourceDto : ISystemDependentResourceDto, IResourceDto
	{
		/// <summary>
		/// Location of the native library archive, which may be relative to the codebase.
		/// </summary>
		string Href { get; }
	}
}
