namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinLeftBottomOutline : ShapeIcon
    {
        static ActionPinLeftBottomOutline()
        {
            // The key must resolve in loaded resources, or the icon gets no default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinLeftBottomOutline), new FrameworkPropertyMetadata(CommonIcons.ActionPinLeftBottomOutlineIconKey));
        }
    }
}
