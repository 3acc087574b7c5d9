namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinDown : ShapeIcon
    {
        static ActionPinDown()
        {
            // The default style for this icon type is looked up by this key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinDown), new FrameworkPropertyMetadata(CommonIcons.ActionPinDownIconKey));
        }
    }
}
