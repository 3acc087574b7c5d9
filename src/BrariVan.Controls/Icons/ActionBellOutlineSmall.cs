namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionBellOutlineSmall : ShapeIcon
    {
        static ActionBellOutlineSmall()
        {
            // This key picks the style applied when the icon has no explicit Style set.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionBellOutlineSmall), new FrameworkPropertyMetadata(CommonIcons.ActionBellOutlineSmallIconKey));
        }
    }
}
