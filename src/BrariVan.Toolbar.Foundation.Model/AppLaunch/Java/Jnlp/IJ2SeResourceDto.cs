namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>Resource of type "j2se". Serves for specifying particular java version.</summary>
	/// <remarks>https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#BABDHBJI</remarks>
	public interface IJ2SeResourceDto : IResourceDto
	{
		/// <summary>
		/// Java version requested by the descriptor; a runtime of this version is what gets
		/// launched.
		/// </summary>
		string Version { get; }

		/// <summary>
		/// Initial JVM heap size as written in the descriptor, kept as text.
		/// </summary>
		string InitialHeapSize { get; }

		/// <summary>
		/// Maximum JVM heap size as written in the descriptor, kept as text.
		/// </summary>
		string MaxHeapSize { get; }

		/// <summary>
		/// Extra JVM arguments from the descriptor, kept as one unsplit string.
		/// </summary>
		string JavaVmArgs { get; }
	}
}
