/*
 * Where a layout action started, reported as the member name.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public enum LayoutActionSource
    {
        Launch,
        LayoutMenuItem,
        LinkOpen,
        Interop
    }
}
