using System.Runtime.CompilerServices;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    /// <summary>
    /// This class provides image resources for representing:
    /// -an app (on MyApps page / App Market page)
    /// -an short cut (on toolbar page)
    /// Both have the option of including a badge.
    /// </summary>
    [ManualRegistration]
    public class PresentableAppImageViewModel : NotifyPropertyChanged, IPresentableAppImageViewModel
    {
        /// <summary>
        /// Use this for tiles that should show the plain icon.
        /// </summary>
        public static IPresentableAppImageViewModel BuildWithoutBadge(AppImageViewModel icon)
        {
            return new PresentableAppImageViewModel(icon, null);
        }

        public static IPresentableAppImageViewModel BuildWithBadge(AppImageViewModel icon, string badge)
        {
            return new PresentableAppImageViewModel(icon, badge);
        }

        private PresentableAppImageViewModel(AppImageViewModel icon, string badge)
        {
            Badge = badge;
            Icon = icon;
        }

        public AppImageViewModel Icon { get; }
        public string Badge { get; }

        /// <summary>
        /// A badge made only of whitespace is treated as no badge.
        /// </summary>
        public bool ShowBadge => !string.IsNullOrWhiteSpace(Badge);
    }
}
