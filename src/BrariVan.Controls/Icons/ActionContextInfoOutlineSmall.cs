namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionContextInfoOutlineSmall : ShapeIcon
    {
        static ActionContextInfoOutlineSmall()
        {
            // Overriding the default style key gives this icon its own template and shape.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionContextInfoOutlineSmall), new FrameworkPropertyMetadata(CommonIcons.ActionContextInfoOutlineSmallIconKey));
        }
    }
}
