/*
 * Immutable pairing of an app key with an inner layout string, both set once at construction.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
	public class AppAreaDescriptor
	{
		public AppAreaDescriptor(string appKey, string innerLayout)
		{
			this.AppKey = appKey;
			this.InnerLayout = innerLayout;
		}

		public string AppKey { get; }

		public string InnerLayout { get; }
	}
}
