// Purpose........: Border with chrome decorations.
using BrariVan.Common;
using GarlaTro.UI.Drawing;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BrariVan.Common.Extensions;

namespace BrariVan.Controls.Decorators
{
    /// <summary>Represents a Border with chrome decorations (outer glow, shadow, inner glow etc)</summary>
    public class UIElementChrome : Border
    {
        /// <summary>Identifies the <see cref="OuterGlowBrush"/> dependency property.</summary>
        public static readonly DependencyProperty OuterGlowBrushProperty;
        /// <summary>Identifies the <see cref="OuterGlowOpacity"/> dependency property.</summary>
        public static readonly DependencyProperty OuterGlowOpacityProperty;
        /// <summary>Identifies the <see cref="OuterGlowThickness"/> dependency property.</summary>
        public static readonly DependencyProperty OuterGlowThicknessProperty;
        /// <summary>Identifies the ClipGlowToBounds attached property.</summary>
        public static readonly DependencyProperty ClipGlowToBoundsProperty;
        /// <summary>Identifies the <see cref="InnerGlowBrush"/> dependency property.</summary>
        public static readonly DependencyProperty InnerGlowBrushProperty;
        /// <summary>Identifies the <see cref="InnerGlowOpacity"/> dependency property.</summary>
        public static readonly DependencyProperty InnerGlowOpacityProperty;
        /// <summary>Identifies the <see cref="InnerGlowThickness"/> dependency property.</summary>
        public static readonly DependencyProperty InnerGlowThicknessProperty;
        /// <summary>Identifies the <see cref="OuterShadowAngle"/> dependency property.</summary>
        public static readonly DependencyProperty OuterShadowAngleProperty;
        /// <summary>Identifies the <see cref="OuterShadowDistance"/> dependency property.</summary>
        public static readonly DependencyProperty OuterShadowDistanceProperty;
        /// <summary>Identifies the <see cref="OuterShadowBrush"/> dependency property.</summary>
        public static readonly DependencyProperty OuterShadowBrushProperty;
        /// <summary>Identifies the <see cref="OuterShadowOpacity"/> dependency property.</summary>
        public static readonly DependencyProperty OuterShadowOpacityProperty;
        /// <summary>Identifies the <see cref="InnerShadowAngle"/> dependency property.</summary>
        public static readonly DependencyProperty InnerShadowAngleProperty;
        /// <summary>Identifies the <see cref="InnerShadowDistance"/> dependency property.</summary>
        public static readonly DependencyProperty InnerShadowDistanceProperty;
        /// <summary>Identifies the <see cref="InnerShadowBrush"/> dependency property.</summary>
        public static readonly DependencyProperty InnerShadowBrushProperty;
        /// <summary>Identifies the <see cref="InnerShadowOpacity"/> dependency property.</summary>
        public static readonly DependencyProperty InnerShadowOpacityProperty;

        private UIElementChromeAdorner _adorner;
        private AdornerLayer _adornerLayer;
        private Geometry _outerShadowGeometry;
        private Geometry _innerShadowGeometry;
        private Geometry _innerGlowGeometry;
        private Geometry _childClipGeometry;
        private readonly DrawingVisual _innerGlowVisual = new DrawingVisual();

        static UIElementChrome()
        {
            OuterGlowBrushProperty = DependencyProperty.Register( "OuterGlowBrush", typeof( Brush ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( InvalidateAdornerOnPropertyChanged ) );
            OuterGlowOpacityProperty = DependencyProperty.Register( "OuterGlowOpacity", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 1d, InvalidateAdornerOnPropertyChanged ), IsValidOpacity );
            OuterGlowThicknessProperty = DependencyProperty.Register( "OuterGlowThickness", typeof( Thickness ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( new Thickness( 0 ), InvalidateAdornerOnPropertyChanged ), IsValidThickness );
            // The attached property inherits, so one setting on an ancestor reaches every chrome
            // beneath it.
            ClipGlowToBoundsProperty = DependencyProperty.RegisterAttached( "ClipGlowToBounds", typeof( bool ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.Inherits, InvalidateAdornerOnPropertyChanged ) );
            // Inner glow and shadow settings are drawn by this element itself, so they only need
            // render or arrange invalidation; the outer glow settings instead go through the
            // adorner callback.
            InnerGlowBrushProperty = DependencyProperty.Register( "InnerGlowBrush", typeof( Brush ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
            InnerGlowOpacityProperty = DependencyProperty.Register( "InnerGlowOpacity", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 1d, FrameworkPropertyMetadataOptions.AffectsRender ), IsValidOpacity );
            // Thickness and shadow geometry are built in ArrangeOverride, so these properties must
            // also invalidate arrange and not only render.
            InnerGlowThicknessProperty = DependencyProperty.Register( "InnerGlowThickness", typeof( Thickness ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( new Thickness( 0 ), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender ), IsValidThickness );
            OuterShadowAngleProperty = DependencyProperty.Register( "OuterShadowAngle", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender ), IsValidAngle );
            OuterShadowDistanceProperty = DependencyProperty.Register( "OuterShadowDistance", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender ), IsValidDistance );
            OuterShadowBrushProperty = DependencyProperty.Register( "OuterShadowBrush", typeof( Brush ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
            OuterShadowOpacityProperty = DependencyProperty.Register( "OuterShadowOpacity", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 1d, FrameworkPropertyMetadataOptions.AffectsRender ), IsValidOpacity );
            InnerShadowAngleProperty = DependencyProperty.Register( "InnerShadowAngle", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender ), IsValidAngle );
            InnerShadowDistanceProperty = DependencyProperty.Register( "InnerShadowDistance", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender ), IsValidDistance );
            InnerShadowBrushProperty = DependencyProperty.Register( "InnerShadowBrush", typeof( Brush ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
            InnerShadowOpacityProperty = DependencyProperty.Register( "InnerShadowOpacity", typeof( double ), typeof( UIElementChrome ), new FrameworkPropertyMetadata( 1d, FrameworkPropertyMetadataOptions.AffectsRender ), IsValidOpacity );

            DefaultStyleKeyProperty.OverrideMetadata( typeof( UIElementChrome ), new FrameworkPropertyMetadata( typeof( UIElementChrome ) ) );
            SnapsToDevicePixelsProperty.OverrideMetadata( typeof( UIElementChrome ), new FrameworkPropertyMetadata( true ) );
            EventManager.RegisterClassHandler( typeof( UIElementChrome ), UnloadedEvent, new RoutedEventHandler( OnUnloaded ) );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIElementChrome"/> class.
        /// </summary>
        public UIElementChrome()
        {
            // The inner glow is a separate visual child rather than part of OnRender so that it
            // can be layered above the child content, which OnRender output always sits beneath.
            AddVisualChild( _innerGlowVisual );
            IsVisibleChanged += OnIsVisibleChanged;
        }

        #region Set By User

        /// <summary>Gets or sets the <see cref="OuterGlowThickness"/> for this instance.</summary>
        /// <value>The <see cref="OuterGlowThickness"/> (<see cref="Thickness"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="OuterGlowBrush"/> is <c>null</c>, or no glow effect if not defined.
        /// </remarks>
        /// </doc>
        [Category( "OuterGlow" )]
        public Thickness OuterGlowThickness
        {
            get => (Thickness)GetValue( OuterGlowThicknessProperty );
            set => SetValue( OuterGlowThicknessProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterGlowBrush"/> for this instance.</summary>
        /// <value>The <see cref="OuterGlowBrush"/> (<see cref="Brush"/> structure) for this instance, the default value is null..</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="OuterGlowThickness"/> is empty enabled, or no glow effect if not defined.
        /// </remarks>
        /// </doc>
        [Category( "OuterGlow" )]
        public Brush OuterGlowBrush
        {
            get => (Brush)GetValue( OuterGlowBrushProperty );
            set => SetValue( OuterGlowBrushProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterGlowOpacity"/> for this instance.</summary>
        /// <value>The <see cref="OuterGlowOpacity"/> (<see cref="Double"/> structure) for this instance.</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="OuterGlowThickness"/> is empty enabled, or no glow effect if not defined.
        /// Value ranges from 0.0 (0%; transparent) to 1.0 (100%; opaque).
        /// </remarks>
        /// </doc>
        [Category( "OuterGlow" )]
        public double OuterGlowOpacity
        {
            get => (double)GetValue( OuterGlowOpacityProperty );
            set => SetValue( OuterGlowOpacityProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerGlowThickness"/> for this instance.</summary>
        /// <value>The <see cref="InnerGlowThickness"/> (<see cref="Thickness"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="InnerGlowBrush"/> is <c>null</c>, or no glow effect if not defined.
        /// </remarks>
        /// </doc>
        [Category( "InnerGlow" )]
        public Thickness InnerGlowThickness
        {
            get => (Thickness)GetValue( InnerGlowThicknessProperty );
            set => SetValue( InnerGlowThicknessProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerGlowBrush"/> for this instance.</summary>
        /// <value>The <see cref="InnerGlowBrush"/> (<see cref="Brush"/> structure) for this instance, the default value is null..</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="InnerGlowThickness"/> is empty enabled, or no glow effect if not defined.
        /// </remarks>
        /// </doc>
        [Category( "InnerGlow" )]
        public Brush InnerGlowBrush
        {
            get => (Brush)GetValue( InnerGlowBrushProperty );
            set => SetValue( InnerGlowBrushProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerGlowOpacity"/> for this instance.</summary>
        /// <value>The <see cref="InnerGlowOpacity"/> (<see cref="Double"/> structure) for this instance.</value>
        /// <doc>
        /// <remarks>
        /// This property has no affect if the <see cref="InnerGlowThickness"/> is empty enabled, or no glow effect if not defined.
        /// Value ranges from 0.0 (0%; transparent) to 1.0 (100%; opaque).
        /// </remarks>
        /// </doc>
        [Category( "InnerGlow" )]
        public double InnerGlowOpacity
        {
            get => (double)GetValue( InnerGlowOpacityProperty );
            set => SetValue( InnerGlowOpacityProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterShadowAngle"/> for this instance.</summary>
        /// <value>The <see cref="OuterShadowAngle"/> (<see cref="Double"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double OuterShadowAngle
        {
            get => (double)GetValue( OuterShadowAngleProperty );
            set => SetValue( OuterShadowAngleProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterShadowOpacity"/> for this instance.</summary>
        /// <value>The <see cref="OuterShadowOpacity"/> (<see cref="Double"/> structure) for this instance, default is 1.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double OuterShadowOpacity
        {
            get => (double)GetValue( OuterShadowOpacityProperty );
            set => SetValue( OuterShadowOpacityProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterShadowBrush"/> for this instance.</summary>
        /// <value>The <see cref="OuterShadowBrush"/> (<see cref="Brush"/> structure) for this instance, default is null.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public Brush OuterShadowBrush
        {
            get => (Brush)GetValue( OuterShadowBrushProperty );
            set => SetValue( OuterShadowBrushProperty, value );
        }

        /// <summary>Gets or sets the <see cref="OuterShadowDistance"/> for this instance.</summary>
        /// <value>The <see cref="OuterShadowDistance"/> (<see cref="Double"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double OuterShadowDistance
        {
            get => (double)GetValue( OuterShadowDistanceProperty );
            set => SetValue( OuterShadowDistanceProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerShadowAngle"/> for this instance.</summary>
        /// <value>The <see cref="InnerShadowAngle"/> (<see cref="Double"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double InnerShadowAngle
        {
            get => (double)GetValue( InnerShadowAngleProperty );
            set => SetValue( InnerShadowAngleProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerShadowOpacity"/> for this instance.</summary>
        /// <value>The <see cref="InnerShadowOpacity"/> (<see cref="Double"/> structure) for this instance, default is 1.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double InnerShadowOpacity
        {
            get => (double)GetValue( InnerShadowOpacityProperty );
            set => SetValue( InnerShadowOpacityProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerShadowBrush"/> for this instance.</summary>
        /// <value>The <see cref="InnerShadowBrush"/> (<see cref="Brush"/> structure) for this instance, default is null.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public Brush InnerShadowBrush
        {
            get => (Brush)GetValue( InnerShadowBrushProperty );
            set => SetValue( InnerShadowBrushProperty, value );
        }

        /// <summary>Gets or sets the <see cref="InnerShadowDistance"/> for this instance.</summary>
        /// <value>The <see cref="InnerShadowDistance"/> (<see cref="Double"/> structure) for this instance, the default value is zero.</value>
        /// <doc>
        /// </doc>
        [Category( "DropShadow" )]
        public double InnerShadowDistance
        {
            get => (double)GetValue( InnerShadowDistanceProperty );
            set => SetValue( InnerShadowDistanceProperty, value );
        }
        #endregion

        /// <summary>
        /// Gets or sets the content of a Border.
        /// </summary>
        /// <value>The content of the border.</value>
        public sealed override UIElement Child
        {
            get => base.Child;
            set
            {
                // The old child's clip must be cleared before the base setter swaps the child,
                // while the old child can still be compared against the cached clip geometry.
                OnChildChanged( base.Child, value );
                base.Child = value;
            }
        }

        /// <summary>Gets the number of visual child elements within this element.</summary>
        /// <returns>The number of visual child elements for this UIElementChrome object.</returns>
        protected override int VisualChildrenCount => Child == null ? 1 : 2;

        private UIElementChromeAdorner Adorner => _adorner ?? (_adorner = CreateAdorner());

        /// <summary>Gets the <see cref="ClipGlowToBoundsProperty"/> attached property value for this instance.</summary>
        /// <param name="element">The <see cref="UIElement"/> for which to retrieve the attached property value.</param>
        /// <returns>The ClipGlowToBounds value for <paramref name="element"/>.</returns>
        public static bool GetClipGlowToBounds( UIElement element )
        {
            Guard.ArgumentIsNotNull( element, nameof( element ) );

            return (bool)element.GetValue( ClipGlowToBoundsProperty );
        }

        /// <summary>Sets the <see cref="ClipGlowToBoundsProperty"/> attached property value for this instance.</summary>
        /// <param name="element">The <see cref="UIElement"/> to which set the attached property value.</param>
        /// <param name="value">The ClipGlowToBounds value.</param>
        public static void SetClipGlowToBounds( UIElement element, bool value )
        {
            Guard.ArgumentIsNotNull( element, nameof( element ) );

            element.SetValue( ClipGlowToBoundsProperty, value );
        }

        /// <summary>Determines whether the specified value is a valid Thickness.</summary>
        /// <param name="value">The value to test.</param>
        /// <returns><value>True</value> if <paramref name="value"/> is valid; otherwise <value>False</value>.</returns>
        protected static bool IsValidThickness( object value ) => ( (Thickness)value ).IsValid();

        /// <summary>Provides the behavior for the Measure pass of layout. Classes can override this method to define their own Measure pass behavior.</summary>
        /// <param name="constraint">The constraint size that is passed by the parent during layout. The parent can be an object that is calling this method on its children, or it can be the layout system.</param>
        /// <returns>The System.Windows.Size that represents the desired size of the element.</returns>
        protected override Size MeasureOverride( Size constraint )
        {
            Size desiredSize = base.MeasureOverride( constraint );

            // The adorner is applied during measure because an adorner layer may only become
            // reachable once the element is in a visual tree that is being laid out.
            ApplyAdorner();
            InvalidateAdorner();

            return desiredSize;
        }

        /// <summary>Provides the behavior for the Arrange pass of layout. Classes can override this method to define their own Arrange pass behavior.</summary>
        /// <param name="finalSize">The final computed size.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride( Size finalSize )
        {
            Size size = base.ArrangeOverride( finalSize );

            // Cache for performance
            Thickness borderThickness = BorderThickness;
            CornerRadius cornerRadius = CornerRadius;

            Rect outerRect = new Rect( size );
            // The outer radii are derived from the corner radius together with the border
            // thickness so the outer edge follows the border's own rounding.
            Radii outerRadii = Radii.CreateOuter( cornerRadius, BorderThickness );
            Geometry outerRectGeometry = Geometries.CreateRoundRectangle( outerRect, outerRadii );

            Rect innerRect = borderThickness.DeflateRect( outerRect );
            Radii innerRadii = Radii.CreateInner( cornerRadius, borderThickness );
            Geometry innerRectGeometry = Geometries.CreateRoundRectangle( innerRect, innerRadii );

            // Every decoration geometry is rebuilt from the arranged size, so any change to
            // border, corner radius or shadow settings has to pass through arrange to show up.
            _outerShadowGeometry = Geometries.CreateOuterShadowGeometry( outerRectGeometry, OuterShadowAngle, OuterShadowDistance );
            _innerShadowGeometry = Geometries.CreateInnerShadowGeometry( innerRectGeometry, InnerShadowAngle, InnerShadowDistance );
            _innerGlowGeometry = Geometries.CreateInnerGlowGeometry( innerRectGeometry, borderThickness, InnerGlowThickness, innerRect, cornerRadius );

            // Dispatch to inner glow Visual
            _innerGlowVisual.XSnappingGuidelines = new DoubleCollection( new[] { innerRect.Left, innerRect.Right } );
            _innerGlowVisual.YSnappingGuidelines = new DoubleCollection( new[] { innerRect.Top, innerRect.Bottom } );

            ApplyChildClip( innerRectGeometry );

            return size;
        }

        /// <summary>Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and returns a child at the specified index from a collection of child elements.</summary>
        /// <param name="index">The zero-based index of the requested child element in the collection.</param>
        /// <returns>The requested child element. This should not return null; if the provided index is out of range, an exception is thrown.</returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><para><paramref name="index" /> is less than zero.</para><para>- or -</para><para><paramref name="index" /> is equal to or greater than <see cref="P:System.Windows.Media.Visual.VisualChildrenCount" /> of this object.</para></exception>
        /// <exception cref="T:System.Windows.Automation.Peers.ElementNotAvailableException">The automation peer for this element is associated with a different or expired tree.</exception>
        protected override Visual GetVisualChild( int index )
        {
            if( Child != null )
            {
                Guard.ArgumentSatisfies( index == 0 || index == 1, nameof( index ) );
                // The inner glow visual is index 1 so it is drawn after, and therefore on top of,
                // the child; with no child it is the only visual child at index 0.
                return index == 1 ? this._innerGlowVisual : Child;
            }
            else
            {
                Guard.ArgumentSatisfies( index == 0, nameof( index ) );
                return this._innerGlowVisual;
            }
        }

        /// <summary>When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.</summary>
        /// <param name="context">The drawing instructions for a specific element. This context is provided by the layout system.</param>
        protected override void OnRender( DrawingContext context )
        {
            base.OnRender( context );

            // Both shadows are drawn after the base border so they appear over the background and
            // border, but still beneath the child and the inner glow visual.
            Geometries.DrawGeometry( context, _outerShadowGeometry, OuterShadowBrush, OuterShadowOpacity );
            Geometries.DrawGeometry( context, _innerShadowGeometry, InnerShadowBrush, InnerShadowOpacity );

            // Render the Visual Child
            using( DrawingContext innerGlowContent = this._innerGlowVisual.RenderOpen() )
            {
                // RenderOpen replaces the visual's previous drawing each time, so the inner glow
                // is redrawn in full on every render pass; a null geometry or brush leaves it
                // empty.
                Geometries.DrawGeometry( innerGlowContent, _innerGlowGeometry, InnerGlowBrush, InnerGlowOpacity );
            }
        }

        /// <summary>Called when the IsVisible property is changed.</summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnIsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) => InvalidateAdorner();

        /// <summary>Called when the child is changed, attach to this method to clean up / attach to the new child element if required.</summary>
        /// <param name="oldChild">The old child.</param>
        /// <param name="newChild">The new child.</param>
        protected virtual void OnChildChanged( UIElement oldChild, UIElement newChild ) => RemoveChildClip( oldChild );

        #region Ignored Methods

        /// <summary>Returns a <see cref="T:System.Windows.Media.Geometry" /> that represents the clipping area that is applied to the element when it is arranged during layout.</summary>
        /// <param name="layoutSlotSize">The arranged size of the current UIElementChrome object.</param>
        /// <returns>
        /// Always null, because clipping is not applied to this element.
        /// </returns>
        protected sealed override Geometry GetLayoutClip( Size layoutSlotSize ) => null;
        #endregion

        #region Helpers
        private static bool IsValidOpacity( object value )
        {
            double opacity = (double)value;
            // NaN fails both comparisons, so it is rejected along with values outside 0 to 1.
            return ( 0 <= opacity && opacity <= 1 );
        }

        private static bool IsValidAngle( object value )
        {
            double angle = (double)value;
            // Any finite angle is accepted, including negative values and values beyond a full
            // turn.
            return !double.IsInfinity( angle ) && !double.IsNaN( angle );
        }

        private static bool IsValidDistance( object value )
        {
            double distance = (double)value;
            // A distance must be zero or more and finite; NaN fails the comparison and is rejected
            // as well.
            return !double.IsPositiveInfinity( distance ) && ( 0 <= distance );
        }

        private static void InvalidateAdornerOnPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var border = d as UIElementChrome;
            if( border == null )
            {
                return;
            }

            // Outer glow settings may arrive before the adorner was ever added, since ApplyAdorner
            // removes it while the brush, opacity or thickness leave nothing to draw; applying it
            // again here lets a new value make the glow appear.
            if( border._adornerLayer == null )
            {
                border.ApplyAdorner();
            }

            border.InvalidateAdorner();
        }

        /// <summary>
        /// Removing the adorner on unload stops it from staying in a layer after the element has
        /// left the tree; measure adds it back when the element is loaded again.
        /// </summary>
        private static void OnUnloaded( object sender, RoutedEventArgs e ) => ( sender as UIElementChrome )?.RemoveAdorner();

        private UIElementChromeAdorner CreateAdorner() => new UIElementChromeAdorner( this );

        private void InvalidateAdorner()
        {
            if( _adorner == null )
            {
                return;
            }

            bool clipGlowToBounds = GetClipGlowToBounds( this );
            // The clip flag is only changed while an adorner layer exists above this element;
            // otherwise the old value is kept until the next invalidation finds a layer.
            if( _adorner.IsClipEnabled != clipGlowToBounds && AdornerLayer.GetAdornerLayer( this ) != null )
            {
                _adorner.IsClipEnabled = clipGlowToBounds;
            }

            // The adorner draws the outer glow outside this element's bounds, so it has to be
            // redrawn separately whenever this element's settings or visibility change.
            _adorner.InvalidateVisual();
        }

        private void ApplyAdorner()
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer( this );
            // Any of these conditions means no outer glow can be shown, so the adorner is taken
            // out of its layer rather than left to draw nothing. The adorner object itself is kept
            // for reuse.
            if( adornerLayer == null || OuterGlowThickness.IsEmpty() || OuterGlowOpacity.IsCloseTo( 0 ) || OuterGlowBrush == default( Brush ) )
            {
                RemoveAdorner();
            }
            else if( _adornerLayer != adornerLayer || Adorner.ParentAdornerLayer != adornerLayer )
            {
                RemoveAdorner();
                AddAdorner( adornerLayer );
            }
        }

        private void AddAdorner( AdornerLayer adornerLayer )
        {
            adornerLayer.Add( Adorner );
            _adornerLayer = adornerLayer;
        }

        private void RemoveAdorner()
        {
            // Both fields must be set; when either is null the adorner is not in any layer this
            // class added it to.
            if( _adornerLayer != null && _adorner != null )
            {
                // Clearing the layer reference afterwards makes the next ApplyAdorner add the
                // adorner again instead of assuming it is still attached.
                _adornerLayer.Remove( Adorner );
                _adornerLayer = null;
            }
        }

        private void ApplyChildClip( Geometry innerRectGeometry )
        {
            // ClipToBounds is reused here to clip the child to the rounded inner area instead of
            // the layout slot, since GetLayoutClip always returns null for this element.
            if( ClipToBounds )
            {
                SetChildClip( innerRectGeometry );
            }
            else
            {
                RemoveChildClip( Child );
            }
        }

        private void SetChildClip( Geometry innerRectGeometry )
        {
            // The clip is only written when the child has no clip of its own or still carries the
            // one this class set earlier; a clip assigned by user code is never overwritten.
            if( Child != null && ( Child.Clip == _childClipGeometry || Child.IsDefaultValue( ClipProperty ) ) )
            {
                // The inner geometry is in this element's coordinates, while the child's clip is
                // in the child's own space, which starts after the border and padding; shifting by
                // the negative of both lines them up. For a border of 2 and padding of 3 on the
                // left and top, the offset is (-5, -5).
                Vector childOffset = new Vector( -BorderThickness.Left, -BorderThickness.Top ) - new Vector( Padding.Left, Padding.Top );

                Geometry clip = Geometries.CreateOffsetGeometry( innerRectGeometry, childOffset );
                Child.Clip = clip;

                _childClipGeometry = clip;
            }
        }

        private void RemoveChildClip( UIElement child )
        {
            // Only a clip this class created is cleared, identified by reference to the cached
            // geometry, so a clip set by user code survives a child change or ClipToBounds being
            // turned off.
            if( child != null && child.Clip == _childClipGeometry )
            {
                Child.ClearValue( ClipProperty );
            }
        }
        #endregion

        #region Additional Types
        private sealed class UIElementChromeAdorner : System.Windows.Documents.Adorner
        {
            private Geometry _outerGlowGeometry;

            private AdornerLayer _parentAdornerLayer;
            #region Static Constructor
            static UIElementChromeAdorner()
            {
                SnapsToDevicePixelsProperty.OverrideMetadata( typeof( UIElementChromeAdorner ), new FrameworkPropertyMetadata( true ) );
                // Hit testing is turned off so the glow around the element never takes mouse input
                // meant for the elements beneath it.
                IsHitTestVisibleProperty.OverrideMetadata( typeof( UIElementChromeAdorner ), new FrameworkPropertyMetadata( false ) );
            }
            #endregion

            public UIElementChromeAdorner( UIElementChrome owner ) : base( owner ) { }
            #region Inherited Members
            public AdornerLayer ParentAdornerLayer => _parentAdornerLayer;
            #endregion
            #region Methods
            protected override void OnVisualParentChanged( DependencyObject oldParent )
            {
                base.OnVisualParentChanged( oldParent );

                // The parent layer is tracked so the owner can tell when the adorner has left or
                // changed its layer.
                _parentAdornerLayer = VisualTreeHelper.GetParent( this ) as AdornerLayer;
            }

            /// <summary>
            /// The adorner takes the adorned element's rendered size, so its arrange rectangle
            /// matches the chrome's outer bounds.
            /// </summary>
            protected override Size MeasureOverride( Size constraint )
            {
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride( Size arrangeSize )
            {
                Rect arrangeRect = new Rect( arrangeSize );

                // Cache for performance
                UIElementChrome owner = GetOwner();
                Thickness borderThickness = owner.BorderThickness;
                CornerRadius cornerRadius = owner.CornerRadius;
                Thickness outerGlowThickness = owner.OuterGlowThickness;

                if( !outerGlowThickness.IsEmpty() )
                {
                    Radii outerRadii = Radii.CreateOuter( cornerRadius, borderThickness );
                    // The area inside the chrome is cut out of the glow so that a glow brush with
                    // transparency never shows through the element itself.
                    Geometry outerGlowTransparencyClipGeometry = Geometries.CreateRoundRectangle( arrangeRect, outerRadii );

                    Rect outerRect = outerGlowThickness.InflateRect( arrangeRect );
                    // Adding the glow thickness to the border thickness widens the outer radii so
                    // the glow's corners stay concentric with the border's corners.
                    Radii glowRadii = Radii.CreateOuter( cornerRadius, outerGlowThickness.Add( borderThickness ) );
                    _outerGlowGeometry = Geometries.Exclude( Geometries.CreateRoundRectangle( outerRect, glowRadii ), outerGlowTransparencyClipGeometry );
                }
                else
                {
                    _outerGlowGeometry = null;
                }

                return arrangeSize;
            }

            /// <inheritdoc />
            /// <summary>
            /// Uses Render routing strategy (RenderAdorner)
            /// </summary>
            protected override void OnRender( DrawingContext drawingContext )
            {
                UIElementChrome owner = GetOwner();
                // The adorner layer is not hidden together with the element, so the glow is only
                // drawn while the chrome itself is visible.
                if( owner.IsVisible )
                {
                    Geometries.DrawGeometry( drawingContext, _outerGlowGeometry, owner.OuterGlowBrush, owner.OuterGlowOpacity );
                }
            }

            private UIElementChrome GetOwner() => (UIElementChrome)AdornedElement;
            #endregion
        }
        #endregion
    }
}
