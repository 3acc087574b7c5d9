/*
 * Holds the single resource key for the list view style.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonGridView
    {
        public static readonly ResourceKey ListViewStyleKey = new ComponentResourceKey(typeof(CommonGridView), "ListViewStyle");
    }
}
