/*
 * Code-behind for the Day theme dictionary; its constructor does nothing.
 */
namespace BrariVan.Controls.ThemeSupport
{
    public partial class DayThemeResourceDictionary
    {
        public DayThemeResourceDictionary()
        {
        }
    }
}
