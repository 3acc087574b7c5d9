/*
 * Adjusts portlet content toward a desired size, with a flag that lets it exceed the content size.
 */
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IResizablePortlet
    {
        void AdjustPortletContentSize(Size desiredPortletContentSize, bool canExceedContentSize);
    }
}
