/*
 * Draws a semi-transparent copy of the dragged data above the adorned element. The constructor
 * adds the adorner to the given layer immediately. SetPosition stores an offset and has the layer
 * query the transform again, and Detach removes the adorner. Its single visual child is a content
 * presenter that renders the data with the drag template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BrariVan.Toolbar.UI.Behaviors.DragDrop
{
    /// <summary>
    /// The preview of the dragged item: its data shown through the source's drag template, placed on
    /// an adorner layer at the pointer until detached.
    /// </summary>
    public class DraggedAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;
        private readonly AdornerLayer _adornerLayer;
        private double _left;
        private double _top;

        public DraggedAdorner(object dragDropData, DataTemplate dragDropTemplate, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            _adornerLayer = adornerLayer;
            _contentPresenter = new ContentPresenter
            {
                Content = dragDropData,
                ContentTemplate = dragDropTemplate,
                Opacity = 0.7
            };
            AddVisualChild(_contentPresenter);
            // Because the preview is not hit-testable, it does not take mouse or drop events away
            // from the elements beneath the pointer.
            IsHitTestVisible = false;
            _adornerLayer.Add(this);
        }

        public void SetPosition(double left, double top)
        {
            _left = left;
            _top = top;
            // Update makes the layer call GetDesiredTransform again, which is where the stored
            // offset is applied; without this call the preview would not move.
            _adornerLayer?.Update(AdornedElement);
        }

        public void Detach()
        {
            _adornerLayer.Remove(this);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index) => _contentPresenter;

        protected override int VisualChildrenCount => 1;

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The translation is added after the base transform. For example, a stored left of 10
            // and top of 20 places the preview 10 to the right of and 20 below the spot where the
            // adorned element's origin maps.
            result.Children.Add(new TranslateTransform(_left, _top));
            return result;
        }
    }
}
