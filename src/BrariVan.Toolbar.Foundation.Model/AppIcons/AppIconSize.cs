/*
 * Lists three icon sizes; by declaration order Icon32 is 0, Icon24 is 1 and Icon64 is 2, so
 * reordering the members changes their numeric values.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    public enum AppIconSize
    {
        Icon32,
        Icon24,
        Icon64
    }
}
