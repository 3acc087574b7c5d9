/*
 * Immutable pairing of an app key with a string describing that app area's inner layout.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class AppAreaDescriptor
    {
        public AppAreaDescriptor(string appKey, string innerLayout)
        {
            AppKey      = appKey;
            InnerLayout = innerLayout;
        }

        public string AppKey { get; }

        public string InnerLayout { get; }
    }
}
