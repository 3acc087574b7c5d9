using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.Icons
{
    /// <summary>
    /// Base of the icon controls. An icon has no drawing of its own: its shape comes from the
    /// template of the style found under its default style key, which each icon class points at
    /// its own key in CommonIcons.
    /// </summary>
    public class ShapeIcon : Control
    {
        static ShapeIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShapeIcon), new FrameworkPropertyMetadata(typeof(ShapeIcon)));
        }
    }
}
