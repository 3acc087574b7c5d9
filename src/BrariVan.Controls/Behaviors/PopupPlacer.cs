/*
 * Picks the side of its placement target on which a popup opens by testing sides in a fixed order
 * and returning the first side that fits. Each test sets the popup's Placement, forces a layout
 * pass on its child, stores the measured size in _popupSize and compares it with the space
 * reported by UIElementPosition. A call therefore leaves Placement on the last side tested. Left
 * is never tested; it is the fallback.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace BrariVan.Controls.Behaviors
{
    public class PopupPlacer
    {
        private readonly UIElementPosition _target;
        private readonly Popup _popup;
        /// <summary>
        /// The first two constructors leave this at the enum's default value, and any value other
        /// than BottomRightTopLeft uses the default order.
        /// </summary>
        private readonly PopupPlacementOrder _placementOrder;
        private Size _popupSize;

        public PopupPlacer(UIElementPosition target, Popup popup)
        {
            _target = target;
            _popup = popup;
        }

        public PopupPlacer(Popup popup) : this(new UIElementPosition(popup.PlacementTarget), popup)
        {
        }

        public PopupPlacer(Popup popup, PopupPlacementOrder popupPlacementOrder)
            : this(new UIElementPosition(popup.PlacementTarget), popup)
        {
            _placementOrder = popupPlacementOrder;
        }

        public PlacementMode GetPlacement()
        {
            // Example with the default order: a popup 200 wide and 100 tall beside a target with
            // SpaceToRight 150 fails Right; if SpaceAbove is 120, Top is returned.
            switch (_placementOrder)
            {
                case PopupPlacementOrder.BottomRightTopLeft:
                    if (CanPlaceBelow())
                        return PlacementMode.Bottom;
                    if (CanPlaceToTheRight())
                        return PlacementMode.Right;
                    if (CanPlaceAbove())
                        return PlacementMode.Top;
                    return PlacementMode.Left;
                default:
                    if (CanPlaceToTheRight())
                        return PlacementMode.Right;
                    if (CanPlaceAbove())
                        return PlacementMode.Top;
                    if (CanPlaceBelow())
                        return PlacementMode.Bottom;
                    return PlacementMode.Left;
            }
        }

        /// <summary>
        /// Setting Placement and forcing arrange and layout makes RenderSize reflect the size the
        /// child takes for that placement.
        /// </summary>
        private static Size GetSize(Popup popup, PlacementMode placement)
        {
            popup.Placement = placement;
            popup.Child.InvalidateArrange();
            popup.Child.UpdateLayout();
            return popup.Child.RenderSize;
        }

        private bool CanPlaceToTheRight()
        {
            _popupSize = GetSize(_popup, PlacementMode.Right);
            // Right needs both width within SpaceToRight and height within SpaceBelow.
            return IsSpaceToTheRight() && IsSpaceBelow();
        }

        private bool CanPlaceAbove()
        {
            _popupSize = GetSize(_popup, PlacementMode.Top);
            // Above and below only need more than 5 units to the target's right, not the popup's
            // full width.
            return IsSpaceAbove() && _target.SpaceToRight > 5;
        }

        private bool CanPlaceBelow()
        {
            _popupSize = GetSize(_popup, PlacementMode.Bottom);
            return IsSpaceBelow() && _target.SpaceToRight > 5;
        }

        private bool IsSpaceToTheRight()
        {
            // The comparisons are strict, so space exactly equal to the popup size counts as not
            // fitting.
            return _target.SpaceToRight > _popupSize.Width;
        }

        private bool IsSpaceAbove()
        {
            return _target.SpaceAbove > _popupSize.Height;
        }

        private bool IsSpaceBelow()
        {
            return _target.SpaceBelow > _popupSize.Height;
        }
    }
}
