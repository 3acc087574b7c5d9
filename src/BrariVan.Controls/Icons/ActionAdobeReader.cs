namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionAdobeReader : ShapeIcon
    {
        static ActionAdobeReader()
        {
            // Instances take their default appearance from the style stored under this key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionAdobeReader), new FrameworkPropertyMetadata(CommonIcons.ActionAdobeReaderIconKey));
        }
    }
}
