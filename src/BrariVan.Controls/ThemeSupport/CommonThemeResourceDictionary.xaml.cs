/*
 * Holds one shared, lazily created resource dictionary that merges in a theme's resources at most
 * once per instance. Load flips the loaded flag atomically, so only its first caller builds the
 * pack path, fetches the dictionary through ThemeUtility and merges it, and every later call
 * returns false. In design mode, Instance loads the Day theme itself.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace BrariVan.Controls.ThemeSupport
{
    public partial class CommonThemeResourceDictionary
    {
        private static CommonThemeResourceDictionary dictionary;
        private int _isThemeLoaded;

        public CommonThemeResourceDictionary()
        {
            InitializeComponent();
        }

        public static CommonThemeResourceDictionary Instance
        {
            get
            {
                if (dictionary == null)
                {
                    dictionary = new CommonThemeResourceDictionary();
                    if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                        dictionary.Load(InstalledTheme.Day);
                }
                return dictionary;
            }
        }

        public bool IsThemeLoaded => Thread.VolatileRead(ref _isThemeLoaded) == 1;

        public bool LoadDefaultTheme()
        {
            return Load(InstalledTheme.Day);
        }

        public bool Load(InstalledTheme theme)
        {
            if (Interlocked.Exchange(ref _isThemeLoaded, 1) == 1)
                return false;

            // For the Day theme this gives
            // component/ThemeSupport/Day/ThemeResourceDictionary.xaml.
            string resourcePath = $"component/ThemeSupport/{theme}/ThemeResourceDictionary.xaml";
            var themeResourceDictionary = ThemeUtility.LoadResourceDictionary("BrariVan", resourcePath);
            this.MergedDictionaries.Add(themeResourceDictionary);
            return true;
        }
    }
}
