/*
 * Moments a layout selection is reported, sent as member names.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public enum LayoutSelectionEventType
    {
        OnToolbarStart,
        OnCutOff
    }
}
