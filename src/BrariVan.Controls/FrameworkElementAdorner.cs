/*
 * Overlays one FrameworkElement on another through the WPF adorner layer, and hands all measuring,
 * arranging and positioning to a layout constructor that is built once in the constructor. The
 * placement value picks one calculator per axis: centre first, then left or top, otherwise right
 * or bottom. It also picks two pairs of tweaker predicates, one pair for the calculators and one
 * for the constraint and real size modifiers. The child is added as both logical and visual child.
 * A SizeChanged subscription on the adorned element invalidates measure so the overlay follows it,
 * and DisconnectChild undoes the subscription and the child links.
 */
namespace BrariVan.Controls
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    using BrariVan.Controls.Adorner;

    /// <summary>
    /// An adorner that hosts a framework element as an overlay on top of the adorned element.
    /// The hosted element is placed according to the desired alignment and the offset from the adorned element.
    /// </summary>
    public class FrameworkElementAdorner : System.Windows.Documents.Adorner
    {
        /// <summary>
        /// The single hosted element; the adorner reports it as its only visual child and its only
        /// logical child.
        /// </summary>
        private readonly FrameworkElement _child;
        private readonly IAdornerLayoutConstructor _layoutConstructor;

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement,
            AdornerPlacement adornerPlacement, double offsetX, double offsetY, bool isWidthSynchronized,
            bool isHeightSynchronized)
            : base(adornedElement)
        {
            this._child = adornerChildElement;
            // Both elements are wrapped in adapters, so the layout parts built below read
            // alignment and size through the IUiElementLayout interface that
            // FrameworkElementAdapter provides.
            var adornerAdapter = new FrameworkElementAdapter(adornerChildElement);
            var adornedAdapter = new FrameworkElementAdapter(adornedElement);

            // Calculator tweakers and size-modifier tweakers are built separately because they
            // differ for centred placements. The calculator tweaker for a centred axis depends on
            // the child's alignment and size, while the size-modifier one depends on whether the
            // placement is centred outside.
            var xLayoutTweaker = this.GetXLayoutTweaker(adornerAdapter, adornerPlacement, isWidthSynchronized);
            var yLayoutTweaker = this.GetYLayoutTweaker(adornerAdapter, adornerPlacement, isHeightSynchronized);
            var xLayoutTweakerForSizeModifier =
                this.GetXLayoutTweakerForSizeModifier(adornerPlacement, isWidthSynchronized);
            var yLayoutTweakerForSizeModifier =
                this.GetYLayoutTweakerForSizeModifier(adornerPlacement, isHeightSynchronized);

            // Placement, offsets and synchronization flags are captured here once, so changing
            // them later has no effect on this adorner; only PositionX and PositionY remain
            // adjustable afterwards.
            this._layoutConstructor = new AdvancedAdornerLayoutConstructor(adornerAdapter, adornedAdapter,
                this.GetXDimensionCalculator(adornerPlacement, offsetX, xLayoutTweaker),
                this.GetYDimensionCalculator(adornerPlacement, offsetY, yLayoutTweaker),
                new ConstraintSizeModifier(adornedAdapter, xLayoutTweakerForSizeModifier,
                    yLayoutTweakerForSizeModifier), new RealSizeModifier(adornerAdapter, xLayoutTweakerForSizeModifier,
                    yLayoutTweakerForSizeModifier));

            // Until DisconnectChild runs, this subscription keeps the adorner reachable from the
            // adorned element.
            adornedElement.SizeChanged += this.AdornedElementSizeChanged;
            this.AddLogicalChild(adornerChildElement);
            this.AddVisualChild(adornerChildElement);
        }

        /// <summary>
        /// Forwarded unchanged to the layout constructor in both directions.
        /// </summary>
        public double PositionX
        {
            get { return this._layoutConstructor.PositionX; }
            set { this._layoutConstructor.PositionX = value; }
        }

        public double PositionY
        {
            get { return this._layoutConstructor.PositionY; }
            set { this._layoutConstructor.PositionY = value; }
        }

        /// <summary>
        /// The cast holds for adorners built by this class because the constructor only accepts a
        /// FrameworkElement as the adorned element.
        /// </summary>
        public new FrameworkElement AdornedElement { get { return (FrameworkElement)base.AdornedElement; } }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new[] { this._child }.GetEnumerator(); }
        }

        /// <summary>
        /// Detaches the size handler and both child links, which leaves the hosted element free to
        /// be parented elsewhere.
        /// </summary>
        public void DisconnectChild()
        {
            this.AdornedElement.SizeChanged -= this.AdornedElementSizeChanged;
            this.RemoveVisualChild(this._child);
            this.RemoveLogicalChild(this._child);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return this._layoutConstructor.Measure(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The layout constructor returns an arranged rectangle, and only its size is reported
            // back to WPF.
            return this._layoutConstructor.Arrange().Size;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this._child;
        }


        /// <summary>
        /// Any size change of the adorned element re-runs MeasureOverride, so the constraint
        /// derived from the adorned element is recomputed against its new size.
        /// </summary>
        private void AdornedElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Horizontal centre is tested first, so a placement that reports both centre and left
        /// still gets the centre calculator. Anything neither centred nor left falls back to the
        /// right calculator.
        /// </summary>
        private IOneDimensionCalculator GetXDimensionCalculator(AdornerPlacement adornerPlacement, double offsetX,
            ILayoutTweaker tweaker)
        {
            if (adornerPlacement.IsPlacedOnHorizontalCenter())
            {
                return new CenterXDimensionCalculator(offsetX, tweaker);
            }
            if (adornerPlacement.IsPlacedOnLeft())
            {
                return new LeftXDimensionCalculator(offsetX, tweaker);
            }
            return new RightXDimensionCalculator(offsetX, tweaker);
        }

        /// <summary>
        /// Same precedence as the X axis: vertical centre, then top, otherwise bottom.
        /// </summary>
        private IOneDimensionCalculator GetYDimensionCalculator(AdornerPlacement adornerPlacement, double offsetY,
            ILayoutTweaker tweaker)
        {
            if (adornerPlacement.IsPlacedOnVerticalCenter())
            {
                return new CenterYDimensionCalculator(offsetY, tweaker);
            }
            if (adornerPlacement.IsPlacedOnTop())
            {
                return new TopYDimensionCalculator(offsetY, tweaker);
            }
            return new BottomYDimensionCalculator(offsetY, tweaker);
        }

        /// <summary>
        /// For a horizontally centred placement, the predicate is true only while the child
        /// stretches horizontally and its RealSize width is NaN. These values are read each time
        /// the delegate runs. For every other placement it simply returns isWidthSynchronized.
        /// </summary>
        private ILayoutTweaker GetXLayoutTweaker(IUiElementLayout adorner, AdornerPlacement adornerPlacement,
            bool isWidthSynchronized)
        {
            if (adornerPlacement.IsPlacedOnHorizontalCenter())
            {
                return new LazyLayoutTweaker(() => adorner.HorizontalAlignment == HorizontalAlignment.Stretch && double.IsNaN(adorner.RealSize.Width));
            }
            return new LazyLayoutTweaker(() => isWidthSynchronized);
        }

        /// <summary>
        /// Vertical counterpart of GetXLayoutTweaker, using VerticalAlignment and the RealSize
        /// height.
        /// </summary>
        private ILayoutTweaker GetYLayoutTweaker(IUiElementLayout adorner, AdornerPlacement adornerPlacement,
            bool isHeightSynchronized)
        {
            if (adornerPlacement.IsPlacedOnVerticalCenter())
            {
                return new LazyLayoutTweaker(() => adorner.VerticalAlignment == VerticalAlignment.Stretch && double.IsNaN(adorner.RealSize.Height));
            }
            return new LazyLayoutTweaker(() => isHeightSynchronized);
        }

        /// <summary>
        /// Placements centred outside the adorned element never synchronize width in the size
        /// modifiers, whatever isWidthSynchronized says; every other placement passes the flag
        /// through.
        /// </summary>
        private ILayoutTweaker GetXLayoutTweakerForSizeModifier(AdornerPlacement placement, bool isWidthSynchronized)
        {
            if (placement.IsPlacedOnHorizontalCenterOutside())
            {
                return new LazyLayoutTweaker(() => false);
            }
            return new LazyLayoutTweaker(() => isWidthSynchronized);
        }

        /// <summary>
        /// Vertical counterpart of GetXLayoutTweakerForSizeModifier.
        /// </summary>
        private ILayoutTweaker GetYLayoutTweakerForSizeModifier(AdornerPlacement placement, bool isHeightSynchronized)
        {
            if (placement.IsPlacedOnVerticalCenterOutside())
            {
                return new LazyLayoutTweaker(() => false);
            }
            return new LazyLayoutTweaker(() => isHeightSynchronized);
        }
    }
}
