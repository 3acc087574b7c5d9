/*
 * Four options named for which of the old and new content may be null: none, old, new or both.
 */
namespace BrariVan.Toolbar.UI.Framework.Transitions
{
    public enum NullContentSupport
    {
        None,
        Old,
        New,
        Both,
    }
}
