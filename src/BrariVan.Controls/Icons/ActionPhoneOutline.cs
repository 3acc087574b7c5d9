namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionPhoneOutline : ShapeIcon
    {
        static ActionPhoneOutline()
        {
            // WPF resolves this key as the default style of every instance.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionPhoneOutline), new FrameworkPropertyMetadata(CommonIcons.ActionPhoneOutlineIconKey));
        }
    }
}
