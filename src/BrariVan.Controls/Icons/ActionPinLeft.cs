namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinLeft : ShapeIcon
    {
        static ActionPinLeft()
        {
            // Instances pick up the style registered under this key by default.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinLeft), new FrameworkPropertyMetadata(CommonIcons.ActionPinLeftIconKey));
        }
    }
}
