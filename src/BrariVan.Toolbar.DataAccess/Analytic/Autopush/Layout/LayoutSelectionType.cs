/*
 * Layout selection outcomes; EventsHelper only ever yields Unknown, SavedLayout or RunningLayout.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public enum LayoutSelectionType
    {
        Unknown,
        None,
        SavedLayout,
        RunningLayout,
        Cancelled
    }
}
