/*
 * Chooses the popup's side each time it opens by giving the popup and PlacementOrder to
 * PopupPlacer, whose checks run layout passes on the popup's child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary> Behavior to modify PopUp placement depending on space and PopupPlacementOrder. </summary>
    public class PopUpPlacementBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty PlacementOrderProperty = DependencyProperty.Register(
            "PlacementOrder", typeof (PopupPlacementOrder), typeof (PopUpPlacementBehavior),
            new PropertyMetadata(PopupPlacementOrder.RightTopBottomLeft));

        public PopupPlacementOrder PlacementOrder
        {
            get => (PopupPlacementOrder) GetValue(PlacementOrderProperty);
            set => SetValue(PlacementOrderProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Opened += OnOpened;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Opened -= OnOpened;
        }

        private void OnOpened(object sender, System.EventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the child in layout so PopupPlacer can still measure
            // it, but it stays invisible while trial placements are applied.
            AssociatedObject.Child.Visibility = Visibility.Hidden;
            AssociatedObject.Placement = GetPlacement();
            AssociatedObject.Child.Visibility = Visibility.Visible;
        }

        private PlacementMode GetPlacement()
        {
            var popupPlacer = new PopupPlacer(AssociatedObject, PlacementOrder);
            PlacementMode placementMode = popupPlacer.GetPlacement();
            return placementMode;
        }
    }
}
