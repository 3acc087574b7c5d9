/*
 * Item whose visibility flag can be both read and set.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public interface IVisibleItem
    {
        bool IsVisible { get; set; }
    }
}
