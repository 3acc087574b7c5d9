/*
 * Draws an inner shadow over the child by placing an InnerShadowAdorner on it in the adorner
 * layer, rather than drawing in the chrome's own OnRender. The chrome's OnRender and a notifier on
 * its own IsVisible both decide whether that adorner is added or removed. ShowAdorner adds one
 * only when none is found on the child. The adorner reads the chrome's shadow properties each time
 * it renders, clips to the child's area inset by ShadowMargin, and draws eight gradient pieces
 * that are faint toward the middle. As in the glow chrome, Opacity below 1 becomes ShadowOpacity.
 */
namespace BrariVan.Controls.Decorators
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;

    using BrariVan.Controls.Behaviors;

    public class InnerShadowChrome : BaseShadowChrome
    {
        /// <summary>
        /// Inset between the child's edges and the shadow area, in device-independent units; it
        /// defaults to 1 and is coerced to at least 0.
        /// </summary>
        public static readonly DependencyProperty ShadowMarginProperty = DependencyProperty.Register(
            "ShadowMargin",
            typeof(int),
            typeof(InnerShadowChrome),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceValueCallback));

        /// <summary>
        /// Watches IsVisibleProperty of this chrome; its ValueChanged handler adds or removes the
        /// adorner.
        /// </summary>
        private readonly DependencyPropertyChangeNotifier _notifier;

        static InnerShadowChrome()
        {
            // Same opacity routing as GlowShadowChrome: values below 1 move into ShadowOpacity and
            // Opacity is forced to 1.
            UIElement.OpacityProperty.OverrideMetadata(typeof(InnerShadowChrome), new FrameworkPropertyMetadata(null, CoerceShadowOpacityValueCallback));
        }

        public InnerShadowChrome()
        {
            this._notifier = new DependencyPropertyChangeNotifier(this, IsVisibleProperty, true);
            this._notifier.ValueChanged += this.IsVisiblePropertyChanged;
        }

        /// <summary>
        /// <see cref="ShadowMargin" />
        /// </summary>
        [Category("Common Properties")]
        public int ShadowMargin
        {
            get
            {
                return (int)this.GetValue(ShadowMarginProperty);
            }

            set
            {
                this.SetValue(ShadowMarginProperty, value);
            }
        }

        /// <summary>
        /// The chrome draws nothing itself beyond the base. Each render only checks whether a
        /// shadow is possible and adds or removes the adorner to match.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A zero blur or a transparent colour leaves nothing to draw, and an invisible chrome
            // should not leave a shadow over its child.
            if (!this.IsVisible || this.BlurRadius == 0 || this.Color.A == 0)
            {
                // we can't render any shadow, so we just remove any adorner we have added
                this.HideAdorner();
            }
            else
            {
                // render the shadow with an adorner...
                this.ShowAdorner();
            }
        }

        /// <summary>
        /// Coerce the <see cref="ShadowMarginProperty" /> value to be 0 or more
        /// </summary>
        /// <param name="dependencyObject">DependencyObject</param>
        /// <param name="baseValue">base value</param>
        /// <returns>coerced value</returns>
        private static object CoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            // Example: -3 becomes 0, while 0 and 5 pass through.
            int margin = (int)baseValue;

            return margin >= 0 ? baseValue : 0;
        }

        /// <summary>
        /// Passes an opacity below 1 on to the shadow opacity and coerces the opacity to 1
        /// </summary>
        /// <param name="dependencyObject">DependencyObject</param>
        /// <param name="baseValue">base value</param>
        /// <returns>coerced value</returns>
        private static object CoerceShadowOpacityValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            // Example: Opacity 0.6 sets ShadowOpacity 0.6 and coerces Opacity to 1.0, so the child
            // stays opaque and only the shadow fades.
            var dropShador = (BaseShadowChrome)dependencyObject;
            double opacity = (double)baseValue;

            if (opacity < 1)
            {
                dropShador.ShadowOpacity = opacity;
                return 1.0;
            }
            else
            {
                return baseValue;
            }
        }

        /// <summary>
        /// Lets visibility changes add or remove the adorner directly instead of waiting for
        /// OnRender.
        /// </summary>
        private void IsVisiblePropertyChanged(object sender, EventArgs args)
        {
            // show the adorner when we are visible, hide it when we're not
            if (this.IsVisible)
            {
                this.ShowAdorner();
            }
            else
            {
                this.HideAdorner();
            }
        }

        /// <summary>
        /// Needs both a child to adorn and an adorner layer; without either it does nothing, and a
        /// later render or visibility change calls it again.
        /// </summary>
        private void ShowAdorner()
        {
            if (this.Child == null)
            {
                return;
            }

            AdornerLayer parentAdornerLayer = this.AdornerLayer;

            if (parentAdornerLayer == null)
            {
                return;
            }

            // GetAdorners returns null when the child has no adorners at all, which is why that
            // case adds the adorner directly.
            Adorner[] childAdorners = parentAdornerLayer.GetAdorners(this.Child);

            if (childAdorners == null)
            {
                // we don't have an InnerShadowChrome
                // Use of our custom Adorner
                parentAdornerLayer.Add(new InnerShadowAdorner(this));
                return;
            }

            // loop over all the adorners, 
            //  if we already have an adorner, there is nothing to do
            //  if we don't have an adorner, we add a new one
            InnerShadowAdorner innerShadowChrome = childAdorners.OfType<InnerShadowAdorner>().FirstOrDefault();

            if (innerShadowChrome == null)
            {
                parentAdornerLayer.Add(new InnerShadowAdorner(this));
            }
        }

        /// <summary>
        /// Mirror of ShowAdorner: removes the first InnerShadowAdorner found on the child, and does
        /// nothing when there is no child, layer or adorner.
        /// </summary>
        private void HideAdorner()
        {
            if (this.Child == null)
            {
                return;
            }

            AdornerLayer parentAdornerLayer = this.AdornerLayer;

            if (parentAdornerLayer == null)
            {
                return;
            }

            Adorner[] childAdorners = parentAdornerLayer.GetAdorners(this.Child);

            if (childAdorners == null)
            {
                return;
            }

            InnerShadowAdorner innerShadowChrome = childAdorners.OfType<InnerShadowAdorner>().FirstOrDefault();

            if (innerShadowChrome != null)
            {
                parentAdornerLayer.Remove(innerShadowChrome);
            }
        }

        /// <summary>
        /// Adorner laid over the chrome's child. It keeps no shadow values of its own and reads
        /// every one from the owning chrome when it renders.
        /// </summary>
        private sealed class InnerShadowAdorner : Adorner
        {
            private readonly InnerShadowChrome _shadowChrome;

            /// <summary>
            /// The child is passed to the Adorner base, which rejects a null element, so callers
            /// check Child first, as ShowAdorner does. The Visibility binding makes the shadow
            /// follow the child's visibility, and hit testing is off so mouse input reaches the
            /// child beneath.
            /// </summary>
            public InnerShadowAdorner(InnerShadowChrome shadowChrome)
                : base(shadowChrome.Child)
            {
                if (shadowChrome.Child != null)
                {
                    var binding = new Binding("Visibility")
                    {
                        Source = shadowChrome.Child
                    };

                    this.SetBinding(VisibilityProperty, binding);
                }

                this._shadowChrome = shadowChrome;
                this.IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);

                // Falls back to the adorner's own RenderSize when the chrome has no child.
                Size size = (this._shadowChrome.Child == null) ? this.RenderSize : this._shadowChrome.Child.RenderSize;

                double shadowDepth = Math.Max(0, this._shadowChrome.ShadowDepth);
                double blurRadius = Math.Max(this._shadowChrome.BlurRadius, 0);
                double theta = 360 - this._shadowChrome.Direction - 45;
                int margin = this._shadowChrome.ShadowMargin;
                // Example: a 100 by 50 child with ShadowMargin 1 gives extents (1, 1, 98, 48). A
                // child narrower or shorter than twice the margin is skipped entirely.
                int margin2X = 2 * margin;

                // the actual area in which we render the shadow is immediately inside the content
                if (size.Width < margin2X || size.Height < margin2X)
                {
                    // Too small?
                    return;
                }

                Rect extents = new Rect(new Point(margin, margin), new Size(size.Width - margin2X, size.Height - margin2X));

                // Clipping to the inset area keeps the shadow inside the child and cuts away any
                // part of the ring that the offset pushes outside.
                drawingContext.PushClip(new RectangleGeometry(extents));

                double thetaRadians = theta * Math.PI / 180;
                double offsetX = shadowDepth;
                double offsetY = shadowDepth;
                // Same rotation of (depth, depth) as the glow shadow: Direction 315 with depth 5
                // gives an offset of (5, 5).
                double xVector = offsetX * Math.Cos(thetaRadians) - offsetY * Math.Sin(thetaRadians);
                double yVector = offsetY * Math.Cos(thetaRadians) + offsetX * Math.Sin(thetaRadians);

                // The shadow rectangle grows by the size of the offset in the offset's direction.
                // Example: offset (5, 5) on extents (1, 1, 98, 48) gives (1, 1, 103, 53), reaching
                // 5 past the clipped right and bottom edges. With BlurRadius 10 the top and left
                // bands show 10 units while the bottom and right bands show only 5.
                double left = extents.X + Math.Min(0, xVector);
                double top = extents.Y + Math.Min(0, yVector);
                double width = extents.Width + Math.Abs(xVector);
                double height = extents.Height + Math.Abs(yVector);

                Rect shadowExtents = new Rect(left, top, width, height);

                blurRadius *= 1;

                // Eight pieces in the glow chrome's order but with no center piece, so the middle
                // of the child stays uncovered.
                Rect[] shadowShapes =
                {
                    new Rect(new Point(shadowExtents.X, shadowExtents.Y), new Size(blurRadius, blurRadius)),
                    new Rect(new Point(shadowExtents.X + blurRadius, shadowExtents.Y), new Size(Math.Max((shadowExtents.Width - blurRadius * 2), 0), blurRadius)),
                    new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Y), new Size(blurRadius, blurRadius)),
                    new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Y + blurRadius), new Size(blurRadius, Math.Max((shadowExtents.Height - blurRadius * 2), 0))),
                    new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Bottom - blurRadius), new Size(blurRadius, blurRadius)),
                    new Rect(new Point(shadowExtents.X + blurRadius, shadowExtents.Bottom - blurRadius), new Size(Math.Max((shadowExtents.Width - blurRadius * 2), 0), blurRadius)),
                    new Rect(new Point(shadowExtents.X, shadowExtents.Bottom - blurRadius), new Size(blurRadius, blurRadius)),
                    new Rect(new Point(shadowExtents.X, shadowExtents.Y + blurRadius), new Size(blurRadius, Math.Max((shadowExtents.Height - blurRadius * 2), 0))),
                };

                // Alpha rises from about 18 percent of the shadow alpha at offset 0 to the full
                // alpha at 1. The brushes are oriented like the glow chrome's, so offset 0 faces
                // the middle of the child. Example: shadow alpha 200 gives 36 at offset 0 and 103
                // at 0.8.
                GradientStopCollection stops = new GradientStopCollection();

                // normally we'd want linear interpolation, but it just isn't as pretty as this...
                Color actualShadowColor = this._shadowChrome.Color;
                // ShadowOpacity scales only the colour's alpha; its colour channels stay as they
                // are.
                actualShadowColor.ScA = (float)(this._shadowChrome.ShadowOpacity * this._shadowChrome.Color.ScA);

                Color color = actualShadowColor;

                color.A = (byte)(0.18053 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.0));

                color.A = (byte)(0.20053 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.3));

                color.A = (byte)(0.34336 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.5));

                color.A = (byte)(0.47336 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.7));

                color.A = (byte)(0.5193 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.8));

                color.A = (byte)(0.96336 * actualShadowColor.A);
                stops.Add(new GradientStop(color, 0.9));

                // The last stop uses the full shadow alpha, so the outer edge is the darkest.
                color.A = actualShadowColor.A;
                stops.Add(new GradientStop(color, 1));

                stops.Freeze();

                Brush[] shadowBorders =
                {
                    new RadialGradientBrush(stops) { Center = new Point(1, 1), GradientOrigin = new Point(1, 1), RadiusX = 1, RadiusY = 1 },
                    new LinearGradientBrush(stops, 0.0) { StartPoint = new Point(0, 1), EndPoint = new Point(0, 0) },
                    new RadialGradientBrush(stops) { Center = new Point(0, 1), GradientOrigin = new Point(0, 1), RadiusX = 1, RadiusY = 1 },
                    new LinearGradientBrush(stops, 0) { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) },
                    new RadialGradientBrush(stops) { Center = new Point(0, 0), GradientOrigin = new Point(0, 0), RadiusX = 1, RadiusY = 1 },
                    new LinearGradientBrush(stops, 0) { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) },
                    new RadialGradientBrush(stops) { Center = new Point(1, 0), GradientOrigin = new Point(1, 0), RadiusX = 1, RadiusY = 1 },
                    new LinearGradientBrush(stops, 0) { StartPoint = new Point(1, 0), EndPoint = new Point(0, 0) },
                };

                foreach (Brush brush in shadowBorders)
                {
                    brush.Freeze();
                }

                double[] xs =
                {
                    shadowExtents.X,
                    shadowExtents.X + blurRadius,
                    shadowExtents.Right - blurRadius,
                    shadowExtents.Right
                };

                double[] ys =
                {
                    shadowExtents.Y,
                    shadowExtents.Y + blurRadius,
                    shadowExtents.Bottom - blurRadius,
                    shadowExtents.Bottom
                };

                // Snaps the piece boundaries to device pixels so the eight pieces meet without
                // seams.
                drawingContext.PushGuidelineSet(new GuidelineSet(xs, ys));

                for (int i = 0; i < shadowShapes.Length; i++)
                {
                    drawingContext.DrawRoundedRectangle(shadowBorders[i], null, shadowShapes[i], 0, 0);
                }

                // Pops the guideline set and then the clip, the reverse of the order in which they
                // were pushed.
                drawingContext.Pop();
                drawingContext.Pop();
            }
        }
    }
}
