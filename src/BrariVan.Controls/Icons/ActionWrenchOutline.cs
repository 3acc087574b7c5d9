namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionWrenchOutline : ShapeIcon
    {
        static ActionWrenchOutline()
        {
            // WPF uses this key to find the icon's implicit default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWrenchOutline), new FrameworkPropertyMetadata(CommonIcons.ActionWrenchOutlineIconKey));
        }
    }
}
