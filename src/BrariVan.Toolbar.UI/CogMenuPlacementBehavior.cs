/*
 * Attaches to a Popup and switches it to custom placement, offering two positions right-aligned
 * with the target: first above it, then below it. WPF tries the offered placements in order and
 * uses the first that fits on screen.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI
{
    public class CogMenuPlacementBehavior : Behavior<Popup>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Placement = PlacementMode.Custom;
            AssociatedObject.CustomPopupPlacementCallback = CustomPopupPlacementCallback;
        }

        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // Example: a 200x100 popup on a 40x30 target gives (-160,-100) above and (-160,30)
            // below.
            Point upLeftCorner = new Point(-popupSize.Width + targetSize.Width, -popupSize.Height);
            Point downLeftCorner = new Point(-popupSize.Width + targetSize.Width, targetSize.Height);

            return new[]
                {
                    new CustomPopupPlacement(upLeftCorner, PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(downLeftCorner, PopupPrimaryAxis.Horizontal)
                };
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
