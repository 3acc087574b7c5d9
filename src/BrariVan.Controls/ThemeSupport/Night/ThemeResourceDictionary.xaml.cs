/*
 * Code-behind for the Night theme dictionary; its constructor does nothing.
 */
namespace BrariVan.Controls.ThemeSupport
{
    public partial class NightThemeResourceDictionary
    {
        public NightThemeResourceDictionary()
        {
        }
    }
}
