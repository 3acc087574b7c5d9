/*
 * Lists the three ways a layout selection can arise.
 */
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout
{
    public enum SelectionSourceType
    {
        DialogIsShown,
        EqualsLayouts,
        LayoutPreselectedForLaunch
    }
}
