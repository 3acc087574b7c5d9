namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPinLeftBottom : ShapeIcon
    {
        static ActionPinLeftBottom()
        {
            // WPF applies the style under this key when no Style is given.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPinLeftBottom), new FrameworkPropertyMetadata(CommonIcons.ActionPinLeftBottomIconKey));
        }
    }
}
