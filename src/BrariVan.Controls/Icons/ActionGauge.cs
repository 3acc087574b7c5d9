namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionGauge : ShapeIcon
    {
        static ActionGauge()
        {
            // The key selects the default style whenever none is set locally.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionGauge), new FrameworkPropertyMetadata(CommonIcons.ActionGaugeIconKey));
        }
    }
}
