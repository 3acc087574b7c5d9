/*
 * App image paired with optional badge text and a flag that says whether the badge is shown.
 */
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    public interface IPresentableAppImageViewModel
    {
        AppImageViewModel Icon { get; }
        string? Badge { get; }
        bool ShowBadge { get; }
    }
}
