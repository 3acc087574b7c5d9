/*
 * Read-only description of a related app: display name, key and icon bytes. The icon array is
 * stored as passed, not copied.
 */
namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    public sealed class RelatedAppDescription
    {
        public RelatedAppDescription(string displayName, string appKey, byte[] icon)
        {
            this.DisplayName = displayName;
            this.AppKey = appKey;
            this.Icon = icon;
        }

        public string DisplayName { get; }

        public string AppKey { get; }

        public byte[] Icon { get; }
    }
}
