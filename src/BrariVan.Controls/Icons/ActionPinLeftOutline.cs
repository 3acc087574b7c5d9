namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinLeftOutline : ShapeIcon
    {
        static ActionPinLeftOutline()
        {
            // The style under this key applies unless a Style is set explicitly.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinLeftOutline), new FrameworkPropertyMetadata(CommonIcons.ActionPinLeftOutlineIconKey));
        }
    }
}
