/*
 * Describes a JNLP property resource, one of the resource kinds, as a read-only name and value
 * pair.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>Resource of type <c>"property"</c>. </summary>
	/// <remarks>https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#BABGHHJI</remarks>
	public interface IPropertyResourceDto : IResourceDto
	{
		string Name { get; }

		string Value { get; }
	}
}
