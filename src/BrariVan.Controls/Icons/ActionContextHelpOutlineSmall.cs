namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionContextHelpOutlineSmall : ShapeIcon
    {
        static ActionContextHelpOutlineSmall()
        {
            // The key is looked up in resources whenever no explicit Style is assigned.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionContextHelpOutlineSmall), new FrameworkPropertyMetadata(CommonIcons.ActionContextHelpOutlineSmallIconKey));
        }
    }
}
