namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>Defines an <c>"executable/jar"</c> that application uses for execution.</summary>
	/// <remarks>https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#BABJFIIB</remarks>
	public interface IJarResourceDto : ISystemDependentResourceDto, IResourceDto
	{
		/// <summary>
		/// Location of the jar, which may be relative to the descriptor's codebase.
		/// </summary>
		string Href { get; }

		/// <summary>
		/// Jar version requested by the descriptor; may be empty when no version is given.
		/// </summary>
		string Version { get; }
	}
}
