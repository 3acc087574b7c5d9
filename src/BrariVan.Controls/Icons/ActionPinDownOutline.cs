namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinDownOutline : ShapeIcon
    {
        static ActionPinDownOutline()
        {
            // Overriding the default style key lets this subclass get its own look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinDownOutline), new FrameworkPropertyMetadata(CommonIcons.ActionPinDownOutlineIconKey));
        }
    }
}
