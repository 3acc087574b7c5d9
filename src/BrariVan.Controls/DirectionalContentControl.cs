using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BrariVan.Controls
{
    /// <summary>
    /// Exposes a content control on which the placement can be specified.
    /// </summary>
    public class DirectionalContentControl : ContentControl
    {
        /// <summary>
        /// Identifies the Placement dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(DirectionalContentControl));

        /// <summary>
        /// Static constructor to override the default styling.
        /// </summary>
        static DirectionalContentControl()
        {
            // Changing the style key to the container control style name.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectionalContentControl),
                new FrameworkPropertyMetadata(typeof(DirectionalContentControl)));
        }

        /// <summary>
        /// Placement of the content.
        /// </summary>
        public PlacementMode Placement
        {
            get
            {
                // With no metadata registered, an unset Placement reads as PlacementMode.Absolute,
                // the enum's zero value.
                return (PlacementMode)GetValue(PlacementProperty);
            }
            set
            {
                // No callback or coercion is registered, so every PlacementMode value is stored as
                // given. The default style is looked up with this type as its key.
                SetValue(PlacementProperty, value);
            }
        }
    }
}
