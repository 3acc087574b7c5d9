namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>
	/// Represents the primary Java Network Launching Protocol (JNLP) specifier as defined by the pattern
	/// http://java.sun.com/dtd/JNLP-6.0-beta-3.dtd
	/// </summary>
	public interface IJnlpDto
	{
		/// <summary>
		/// All resource entries of the descriptor; callers tell the kinds apart by their interface
		/// type.
		/// </summary>
		IResourceDto[] Resources { get; }

		/// <summary>
		/// Base address against which relative resource hrefs are resolved.
		/// </summary>
		string Codebase { get; }

		/// <summary>
		/// Main class and arguments used to start the application.
		/// </summary>
		IApplicationDescriptionDto ApplicationDescription { get; }
	}
}
