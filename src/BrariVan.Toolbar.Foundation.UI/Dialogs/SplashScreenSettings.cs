using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public sealed class SplashScreenSettings
    {
        public string Footer { get; set; }

        public IWindowContextReference ParentWindowContext { get; set; }

        public string Title { get; set; }

        public bool Topmost { get; set; }

        /// <summary>
        /// No owner set (e.g. when no window is parent window)
        /// Some software prevent the splash screen from being on top of the application and sometimes 
        /// prevent it from being visible at all. Setting No Owner helps. 
        /// </summary>
        public bool NoOwner { get; set; }

        /// <summary>
        /// WindowFactory uses SplashScreenWindow only for DialogLike. Any other value gets
        /// SplashScreenRectWindow.
        /// </summary>
        public SplashScreenType SplashScreenType { get; set; }

        /// <summary>
        /// The only option that defaults to on.
        /// </summary>
        public bool ShowInTaskbar { get; set; } = true;
    }
}
