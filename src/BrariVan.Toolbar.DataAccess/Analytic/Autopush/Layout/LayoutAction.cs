/*
 * Layout operations, reported by layout action events as their member names.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public enum LayoutAction
    {
        Restore,
        Merge,
        Save,
        Open,
        SetDefault,
        Share,
        Accept,
        AcceptAndOpen
    }
}
