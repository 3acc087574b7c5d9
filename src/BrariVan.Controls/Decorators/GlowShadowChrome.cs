/*
 * Draws a soft drop shadow around the element's render area from nine rectangles: four gradient
 * corners, four gradient edges and an optional solid center. OnRender derives the shadow rectangle
 * from RenderSize, BlurRadius, ShadowDepth and Direction. It builds one frozen set of gradient
 * stops shared by all the gradient brushes and snaps the piece edges to pixels with a guideline
 * set. The Opacity coercion moves any opacity below 1 into ShadowOpacity, so it fades only the
 * shadow colour. Each visual child gets a notifier stored in an attached property, and the child's
 * Visibility is mirrored onto this chrome.
 */
namespace BrariVan.Controls.Decorators
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    using BrariVan.Common;
    using BrariVan.Controls.Behaviors;

    public class GlowShadowChrome : BaseShadowChrome
    {
        /// <summary>
        /// Defaults to true, which leaves out the solid center piece in OnRender; AffectsRender
        /// redraws the shadow when it changes.
        /// </summary>
        public static readonly DependencyProperty IsShallowShadowProperty = DependencyProperty.Register(
            "IsShallowShadow",
            typeof(bool),
            typeof(GlowShadowChrome),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///     Private property instance used to hook in to the dependency property change notifications
        ///     from child elements as given by OnVisualChildrenChanged method.
        ///     We need this to track visibility change of a child and hide the shadow in this case.
        ///     The unique property name reduces the possible conflict, which could potentially
        ///     be introduced by the attached dependency property.
        /// </summary>
        private static readonly DependencyProperty NotifyProperty = DependencyProperty.RegisterAttached(
            "AttachedChangeNotifyer{0}".FormatWithArguments(Guid.NewGuid().ToString("N")),
            typeof(DependencyPropertyChangeNotifier),
            typeof(DependencyObject));

        /// <summary>
        ///     Determines whether the shadow will be rendered on top of the child.
        ///     Can be done to make shadowed region narrower.
        /// </summary>
        [Category("Common Properties")]
        public bool IsShallowShadow
        {
            get
            {
                return (bool)this.GetValue(IsShallowShadowProperty);
            }

            set
            {
                this.SetValue(IsShallowShadowProperty, value);
            }
        }

        /// <summary>
        /// Registers the opacity coercion for this type only, so setting Opacity on a
        /// GlowShadowChrome always goes through CoerceShadowOpacityValueCallback.
        /// </summary>
        static GlowShadowChrome()
        {
            UIElement.OpacityProperty.OverrideMetadata(typeof(GlowShadowChrome), new FrameworkPropertyMetadata(null, CoerceShadowOpacityValueCallback));
        }

        /// <summary>
        /// Keeps one visibility notifier per visual child. It is created and stored on the child
        /// when the child is added, then found again through the same attached property,
        /// unsubscribed and cleared when the child is removed, so a removed child no longer drives
        /// this chrome's Visibility.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            if (visualAdded != null)
            {
                DependencyPropertyChangeNotifier notifier = new DependencyPropertyChangeNotifier(visualAdded, UIElement.VisibilityProperty, true);
                notifier.ValueChanged += this.ChildVisibilityOnChange;
                visualAdded.SetValue(NotifyProperty, notifier);
            }

            if (visualRemoved != null)
            {
                var notifier = visualRemoved.GetValue(NotifyProperty) as DependencyPropertyChangeNotifier;

                if (notifier != null)
                {
                    notifier.ValueChanged -= this.ChildVisibilityOnChange;
                    visualRemoved.ClearValue(NotifyProperty);
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A fully transparent colour would draw nothing, so the whole shadow pass is skipped.
            if (this.Color.A == 0)
            {
                return;
            }

            // Negative depth or blur is clamped to zero; a negative blur would otherwise shrink
            // the extents through Inflate.
            double shadowDepth = Math.Max(0, this.ShadowDepth);
            double blurRadius = Math.Max(this.BlurRadius, 0);
            // The offset is the vector (depth, depth) rotated by theta. Example: Direction 315 and
            // depth 5 give theta 0 and an offset of (5, 5). Direction 270 gives theta 45, so
            // xVector = 5 cos45 - 5 sin45 = 0 and yVector is about 7.07, a shift straight down.
            // The offset length is depth times the square root of 2 for every direction.
            double theta = 360 - this.Direction - 45;

            // The shadow area is the render area grown by the blur on every side; a 100 by 50
            // element with BlurRadius 10 gives extents (-10, -10, 120, 70) before the offset is
            // applied.
            Rect extents = new Rect(new Point(), new Size(this.RenderSize.Width, this.RenderSize.Height));
            extents.Inflate(blurRadius, blurRadius);
            Color actualShadowColor = this.Color;

            double thetaRadians = theta * Math.PI / 180;
            double offsetX = shadowDepth;
            double offsetY = shadowDepth;
            double xVector = offsetX * Math.Cos(thetaRadians) - offsetY * Math.Sin(thetaRadians);
            double yVector = offsetY * Math.Cos(thetaRadians) + offsetX * Math.Sin(thetaRadians);

            TranslateTransform translation = new TranslateTransform(xVector, yVector);

            Rect shadowExtents = translation.TransformBounds(extents);

            // Adding some safety tolerance, because sometimes out-of-bounds point can lead to glitches with tiny border lines near shadow shape
            blurRadius *= 1.32;

            // Nine pieces, in the same order as the brushes below: top-left corner, top edge,
            // top-right corner, right edge, bottom-right corner, bottom edge, bottom-left corner,
            // left edge and center. Corners are blur-sized squares, and edge and center lengths
            // are clamped at 0 when the shadow is narrower than two blur widths. With blur 10
            // scaled to 13.2 and extents 120 wide, the top edge is 120 - 26.4 = 93.6 wide.
            Rect[] shadowShapes =
            {
                new Rect(new Point(shadowExtents.Left, shadowExtents.Top), new Size(blurRadius, blurRadius)),
                new Rect(new Point(shadowExtents.Left + blurRadius, shadowExtents.Top), new Size(Math.Max((shadowExtents.Width - blurRadius * 2), 0), blurRadius)),
                new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Top), new Size(blurRadius, blurRadius)),
                new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Top + blurRadius), new Size(blurRadius, Math.Max((shadowExtents.Height - blurRadius * 2), 0))),
                new Rect(new Point(shadowExtents.Right - blurRadius, shadowExtents.Bottom - blurRadius), new Size(blurRadius, blurRadius)),
                new Rect(new Point(shadowExtents.Left + blurRadius, shadowExtents.Bottom - blurRadius), new Size(Math.Max((shadowExtents.Width - blurRadius * 2), 0), blurRadius)),
                new Rect(new Point(shadowExtents.Left, shadowExtents.Bottom - blurRadius), new Size(blurRadius, blurRadius)),
                new Rect(new Point(shadowExtents.Left, shadowExtents.Top + blurRadius), new Size(blurRadius, Math.Max((shadowExtents.Height - blurRadius * 2), 0))),
                new Rect(new Point(shadowExtents.Left + blurRadius, shadowExtents.Top + blurRadius), new Size(Math.Max((shadowExtents.Width - blurRadius * 2), 0), Math.Max((shadowExtents.Height - blurRadius * 2), 0))),
            };

            // One frozen stop list is shared by all eight gradient brushes. Alpha falls from the
            // full shadow alpha at offset 0 to 0 at 0.9, and the default pad spread keeps
            // everything past 0.9 transparent.
            GradientStopCollection stops = new GradientStopCollection();

            // normally we'd want linear interpolation, but it just isn't as pretty as this...
            actualShadowColor.ScA = (float)(this.ShadowOpacity * this.Color.ScA);

            Color color = actualShadowColor;
            color.A = actualShadowColor.A;

            // Example: colour alpha 255 with ShadowOpacity 0.5 gives ScA 0.5, an alpha of about
            // 128, so the 0.1 stop gets about 95 and the 0.5 stop about 15 after the byte cast
            // truncates.
            stops.Add(new GradientStop(actualShadowColor, 0.0));

            color.A = (byte)(0.74336 * actualShadowColor.A);
            stops.Add(new GradientStop(color, 0.1));

            color.A = (byte)(0.38053 * actualShadowColor.A);
            stops.Add(new GradientStop(color, 0.3));

            color.A = (byte)(0.12389 * actualShadowColor.A);
            stops.Add(new GradientStop(color, 0.5));

            color.A = (byte)(0.02654 * actualShadowColor.A);
            stops.Add(new GradientStop(color, 0.7));

            color.A = 0;
            stops.Add(new GradientStop(color, 0.9));

            stops.Freeze();

            // Each corner uses a radial brush centred on the corner of its square nearest the
            // element, and each edge a linear brush running from the element side outward. Offset
            // 0, the darkest stop, therefore touches the inner pieces and the fade moves away from
            // the element. The ninth brush fills the center with the full shadow colour.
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
                new SolidColorBrush(actualShadowColor)
            };

            // Frozen brushes are read-only, so the drawing holds no change tracking for them.
            foreach (Brush b in shadowBorders)
            {
                b.Freeze();
            }

            // The four vertical and four horizontal piece boundaries become guidelines, so the
            // pieces snap to device pixels and meet without hairline gaps.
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

            drawingContext.PushGuidelineSet(new GuidelineSet(xs, ys));

            // With IsShallowShadow the last piece, the solid center, is left out and only the
            // fading ring is drawn.
            int renderedShadowsCount = this.IsShallowShadow ? shadowShapes.Length - 1 : shadowShapes.Length;

            for (int i = 0; i < renderedShadowsCount; i++)
            {
                drawingContext.DrawRoundedRectangle(shadowBorders[i], null, shadowShapes[i], 0, 0);
            }

            // Pops the guideline set pushed above, so each push is matched before OnRender
            // returns.
            drawingContext.Pop();
        }

        /// <summary>
        /// Opacity below 1 is handed to ShadowOpacity, and the element's own Opacity is forced to
        /// 1. Example: Opacity 0.4 sets ShadowOpacity to 0.4 and coerces Opacity to 1.0; Opacity 1
        /// or more passes through unchanged.
        /// </summary>
        private static object CoerceShadowOpacityValueCallback(DependencyObject dependencyObject, object baseValue)
        {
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
        /// Copies the sender's Visibility, cast to FrameworkElement, onto this chrome, so hiding or
        /// collapsing a child hides the shadow too.
        /// </summary>
        private void ChildVisibilityOnChange(object sender, EventArgs eventArgs)
        {
            this.Visibility = ((FrameworkElement)sender).Visibility;
        }
    }
}
