/*
 * Declares resource keys for the drop-down button's focus visual, label and ribbon button styles,
 * with fully qualified types because the file has no using directives.
 */
namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonDropDownButton
    {
        public static readonly System.Windows.ResourceKey ButtonFocusVisualKey = new System.Windows.ComponentResourceKey(typeof(CommonDropDownButton), "ButtonFocusVisual");
        public static readonly System.Windows.ResourceKey LabelStyleKey = new System.Windows.ComponentResourceKey(typeof(CommonDropDownButton), "LabelStyle");
        public static readonly System.Windows.ResourceKey RibbonDropdownButtonStyleKey = new System.Windows.ComponentResourceKey(typeof(CommonDropDownButton), "RibbonDropdownButtonStyle");
    }
}
