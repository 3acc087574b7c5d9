/*
 * Read-only view of a JNLP application description: the Java main class to start and the arguments
 * passed to it.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>
	/// https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#BABIADCE
	/// </summary>
	public interface IApplicationDescriptionDto
	{
		string MainClass { get; }

		string[] Arguments { get; }
	}
}
