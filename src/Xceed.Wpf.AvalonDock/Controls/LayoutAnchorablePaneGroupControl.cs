/*
 * Shows the children of a LayoutAnchorablePaneGroup model as a single Grid row or column of pane
 * controls. A LayoutGridResizerControl sits between each neighbouring pair, and dragging it
 * resizes those two panes. The grid is first built on the first LayoutUpdated pass and is rebuilt
 * by a queued dispatcher call whenever the model raises ChildrenTreeChanged. Each rebuild reuses
 * child controls whose model is still present, inserts splitters, and writes one grid definition
 * per child from the models' dock lengths. Dock-length changes on child models flow back into the
 * matching definitions through weak PropertyChanged listeners. During a drag, a transparent
 * overlay window holds a ghost bar; when the drag ends, the distance it moved is split between the
 * two neighbours' dock lengths.
 */
using BrariVan.Common;
using BrariVan.Common.Threading;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.AvalonDock.Docking.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>
    /// Implements IWeakEventListener so the model and child models raise their events through weak
    /// event managers; every notification arrives through ReceiveWeakEvent.
    /// </summary>
    internal sealed class LayoutAnchorablePaneGroupControl : Grid, ILayoutControl, IWeakEventListener
    {
        #region GridSplitterHeight

        /// <summary>
        /// Height of each splitter row when the group is vertical; AddOwner reuses
        /// MagnetoTabContainerControl's registration, including its default value and metadata.
        /// </summary>
        public static readonly DependencyProperty GridSplitterHeightProperty = MagnetoTabContainerControl
            .GridSplitterHeightProperty.AddOwner(typeof(LayoutAnchorablePaneGroupControl));

        #endregion GridSplitterHeight

        #region GridSplitterWidth

        /// <summary>
        /// Width of each splitter column when the group is horizontal; shared with
        /// MagnetoTabContainerControl through AddOwner in the same way.
        /// </summary>
        public static readonly DependencyProperty GridSplitterWidthProperty = MagnetoTabContainerControl
            .GridSplitterWidthProperty.AddOwner(typeof(LayoutAnchorablePaneGroupControl));

        #endregion GridSplitterWidth

        #region Fields

        /// <summary>
        /// Passed to the manager only when a child model has no existing control and a new one must
        /// be created.
        /// </summary>
        private readonly IStyleDictionary _styleSource;
        private readonly LayoutAnchorablePaneGroup _model;
        /// <summary>
        /// Entered around FixChildrenDockLengths; OnChildModelPropertyChanged checks its IsOpen
        /// state before copying a dock length into the grid.
        /// </summary>
        private readonly CountDownLatch _fixingChildrenDockLengths = new CountDownLatch();

        /// <summary>
        /// Change kind of a refresh already queued on the dispatcher, or null when none is pending;
        /// while set, child property changes are ignored as well.
        /// </summary>
        private ChildrenTreeChange? _asyncRefreshCalled;
        /// <summary>
        /// Set on the first LayoutUpdated so that the initial UpdateChildren runs once.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Ghost bar start position inside the overlay window; drag deltas are added to it, and the
        /// final ghost position is measured against it.
        /// </summary>
        private Vector _initialStartPoint;
        /// <summary>
        /// The ghost and its overlay window exist only between drag start and drag completion.
        /// </summary>
        private Border _resizerGhost;
        private Window _resizerWindowHost;

        #endregion Fields

        #region Constructors

        public LayoutAnchorablePaneGroupControl(LayoutAnchorablePaneGroup model, IStyleDictionary styleSource)
        {
            Guard.ArgumentIsNotNull(model, nameof(model));
            Guard.ArgumentIsNotNull(styleSource, nameof(styleSource));

            _model = model;
            _styleSource = styleSource;
            // Keeps columns ordered left to right, matching the model's children, even under a
            // right-to-left parent.
            FlowDirection = FlowDirection.LeftToRight;
        }

        #endregion Constructors

        #region Properties

        public double GridSplitterHeight
        {
            get { return (double)GetValue(GridSplitterHeightProperty); }
            set { SetValue(GridSplitterHeightProperty, value); }
        }

        public double GridSplitterWidth
        {
            get { return (double)GetValue(GridSplitterWidthProperty); }
            set { SetValue(GridSplitterWidthProperty, value); }
        }

        public ILayoutElement Model
        {
            get
            {
                return _model;
            }
        }

        public Orientation Orientation
        {
            get { return _model.Orientation; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Tree changes count only when raised by this control's own model; PropertyChanged comes
        /// from the child models registered in AttachPropertyChangeHandler. Returning false tells
        /// the manager the event was not handled here.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ChildrenTreeChangedEventManager) && sender == _model)
            {
                OnModelChildTreeChanged((ChildrenTreeChangedEventArgs)e);
                return true;
            }

            if (managerType == typeof(PropertyChangedEventManager))
            {
                OnChildModelPropertyChanged(sender, (PropertyChangedEventArgs)e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only registers listeners; the grid is first filled from OnLayoutUpdated.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            ChildrenTreeChangedEventManager.AddListener(_model, this);

            LayoutUpdated += OnLayoutUpdated;
        }

        /// <summary>
        /// Coalesces bursts: while a refresh for the same change kind is queued, further
        /// notifications of that kind are dropped, so they cause one rebuild. A notification of a
        /// different kind overwrites the pending value and queues another refresh.
        /// </summary>
        private void OnModelChildTreeChanged(ChildrenTreeChangedEventArgs args)
        {
            if (_asyncRefreshCalled != null && _asyncRefreshCalled == args.Change)
                return;

            _asyncRefreshCalled = args.Change;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Cleared before rebuilding so child property changes raised during UpdateChildren
                // are no longer ignored.
                _asyncRefreshCalled = null;
                UpdateChildren();
            }), DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Runs after each rebuild, when every splitter is a fresh instance from CreateSplitters.
        /// </summary>
        private void AttachNewSplitters()
        {
            foreach (var splitter in Children.OfType<LayoutGridResizerControl>())
            {
                splitter.DragStarted += OnSplitterDragStarted;
                splitter.DragDelta += OnSplitterDragDelta;
                splitter.DragCompleted += OnSplitterDragCompleted;
            }
        }

        /// <summary>
        /// An empty property name subscribes to every property of each child model, so dock-length
        /// changes reach OnChildModelPropertyChanged.
        /// </summary>
        private void AttachPropertyChangeHandler()
        {
            foreach (var child in InternalChildren.OfType<ILayoutControl>())
            {
                PropertyChangedEventManager.AddListener(child.Model, this, string.Empty);
            }
        }

        /// <summary>
        /// Each insertion shifts later children right, so stepping two at a time lands between
        /// panes. For example, [P0,P1,P2] becomes [P0,S,P1,P2] at index 1, then [P0,S,P1,S,P2] at
        /// index 3, and the loop stops at 5. Fewer than two children get no splitter.
        /// </summary>
        private void CreateSplitters()
        {
            for (var i = 1; i < Children.Count; i++, i++)
            {
                var splitter = new LayoutGridResizerControl();
                splitter.Cursor = Orientation == Orientation.Horizontal ? Cursors.SizeWE : Cursors.SizeNS;
                Children.Insert(i, splitter);
            }
        }

        /// <summary>
        /// Must run before Children.Clear, because it finds the old splitters through Children.
        /// </summary>
        private void DetachOldSplitters()
        {
            foreach (var splitter in Children.OfType<LayoutGridResizerControl>())
            {
                splitter.DragStarted -= OnSplitterDragStarted;
                splitter.DragDelta -= OnSplitterDragDelta;
                splitter.DragCompleted -= OnSplitterDragCompleted;
            }
        }

        /// <summary>
        /// Runs before Children.Clear for the same reason: it enumerates the current children to
        /// reach their models.
        /// </summary>
        private void DetachPropertChangeHandler()
        {
            foreach (var child in InternalChildren.OfType<ILayoutControl>())
            {
                PropertyChangedEventManager.RemoveListener(child.Model, this, string.Empty);
            }
        }

        /// <summary>
        /// Turns every non-star length along the group's axis into 1*; for example, DockWidth 200px
        /// in a horizontal group becomes 1*. Star lengths keep their weights, and the other axis is
        /// left alone.
        /// </summary>
        private void FixChildrenDockLengths()
        {
            using (_fixingChildrenDockLengths.Enter())
            {
                if (_model.Orientation == Orientation.Horizontal)
                {
                    foreach (var child in _model.Children.Where(c => !c.DockWidth.IsStar))
                    {
                        child.DockWidth = new GridLength(1.0, GridUnitType.Star);
                    }
                }
                else
                {
                    foreach (var child in _model.Children.Where(c => !c.DockHeight.IsStar))
                    {
                        child.DockHeight = new GridLength(1.0, GridUnitType.Star);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first pane after a splitter whose definition is star-sized or larger than
        /// zero, skipping splitters and collapsed panes; returns null if none follows. It indexes
        /// definitions by child index, which relies on UpdateRowColDefinitions writing one
        /// definition per child.
        /// </summary>
        private FrameworkElement GetNextVisibleChild(int index)
        {
            for (var nextChildIndex = index + 1; nextChildIndex < InternalChildren.Count; nextChildIndex++)
            {
                {
                    if (!(InternalChildren[nextChildIndex] is LayoutGridResizerControl))
                    {
                        if (Orientation == Orientation.Horizontal && IsNonEmptySize(ColumnDefinitions[nextChildIndex].Width)
                            || Orientation == Orientation.Vertical && IsNonEmptySize(RowDefinitions[nextChildIndex].Height))
                        {
                            return InternalChildren[nextChildIndex] as FrameworkElement;
                        }
                    }
                }
            }
            return null;
        }

        private bool IsNonEmptySize(GridLength gridLength)
        {
            return gridLength.IsStar || gridLength.Value > 0.0;
        }

        /// <summary>
        /// Closing and nulling lets the next drag build a new overlay; a repeated call does
        /// nothing.
        /// </summary>
        private void HideResizerOverlayWindow()
        {
            if (_resizerWindowHost != null)
            {
                _resizerWindowHost.Close();
                _resizerWindowHost = null;
            }
        }

        /// <summary>
        /// Copies a child model's new DockWidth or DockHeight into the definition holding its
        /// control, only for the axis that matches Orientation.
        /// </summary>
        private void OnChildModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_asyncRefreshCalled != null)
            {
                ////For lazy loaded panes we are not interested in property changes
                ////until after the children tree has been updated
                return;
            }

            if (_fixingChildrenDockLengths.IsOpen)
            {
                if (e.PropertyName == "DockWidth" && this.Orientation == Orientation.Horizontal)
                {
                    // With one definition per child, a control's index in InternalChildren is also
                    // its column: in [P0,S,P1,S,P2] with five columns, P1 is at index 2 and in
                    // column 2. Any other count means the grid is not in that state, so the change
                    // is skipped.
                    if (this.ColumnDefinitions.Count == this.InternalChildren.Count)
                    {
                        var changedElement = (ILayoutPositionableElementWithActualSize)sender;
                        var uielement = (UIElement)InternalChildren.OfType<ILayoutControl>().First(ch => ch.Model == changedElement);
                        var columnIndex = InternalChildren.IndexOf(uielement);
                        this.ColumnDefinitions[columnIndex].Width = changedElement.DockWidth;
                    }
                }
                else if (e.PropertyName == "DockHeight" && this.Orientation == Orientation.Vertical)
                {
                    // Same index-to-definition mapping as the horizontal branch, applied to rows.
                    if (this.RowDefinitions.Count == this.InternalChildren.Count)
                    {
                        var changedElement = (ILayoutPositionableElementWithActualSize)sender;
                        var uielement = (UIElement)InternalChildren.OfType<ILayoutControl>().First(ch => ch.Model == changedElement);
                        int columnIndex = InternalChildren.IndexOf(uielement);
                        RowDefinitions[columnIndex].Height = changedElement.DockHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes this control's rendered size into the model on every layout pass.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            var element = (ILayoutPositionableElementWithActualSize)_model;
            element.ActualWidth = ActualWidth;
            element.ActualHeight = ActualHeight;

            if (!_initialized)
            {
                _initialized = true;
                UpdateChildren();
            }
        }

        /// <summary>
        /// Splits the ghost's travel between the pane before the splitter and the next visible
        /// pane: the first gains delta and the second loses it.
        /// </summary>
        private void OnSplitterDragCompleted(object sender, DragCompletedEventArgs e)
        {
            var splitter = sender as LayoutGridResizerControl;

            // Both positions are in overlay-window coordinates, so their difference is the drag
            // distance.
            double delta = 0.0;
            if (Orientation == Orientation.Horizontal)
                delta = Canvas.GetLeft(_resizerGhost) - _initialStartPoint.X;
            else
                delta = Canvas.GetTop(_resizerGhost) - _initialStartPoint.Y;

            var splitterIndex = InternalChildren.IndexOf(splitter);
            // The child just before a splitter is a pane, since CreateSplitters places splitters
            // only at odd indices.
            var prevChild = (FrameworkElement)InternalChildren[splitterIndex - 1];
            var nextChild = GetNextVisibleChild(splitterIndex);

            Size prevChildActualSize = prevChild.TransformActualSizeToAncestor();
            Size nextChildActualSize = nextChild.TransformActualSizeToAncestor();
            var prevChildModel = (ILayoutPositionableElementWithActualSize)((ILayoutControl)prevChild).Model;
            var nextChildModel = (ILayoutPositionableElementWithActualSize)((ILayoutControl)nextChild).Model;

            if (Orientation == Orientation.Horizontal)
            {
                prevChildModel.DockWidth = GetSize(prevChildModel.DockWidth, prevChildActualSize.Width, delta);
                nextChildModel.DockWidth = GetSize(nextChildModel.DockWidth, nextChildActualSize.Width, -delta);
            }
            else
            {
                prevChildModel.DockHeight = GetSize(prevChildModel.DockHeight, prevChildActualSize.Height, delta);
                nextChildModel.DockHeight = GetSize(nextChildModel.DockHeight, nextChildActualSize.Height, -delta);
            }

            HideResizerOverlayWindow();
        }

        /// <summary>
        /// Pixel lengths shift by delta. Star lengths scale by the change in rendered size: a 2*
        /// pane rendered 300 wide and dragged 60 becomes 2 * 360 / 300 = 2.4*.
        /// </summary>
        private GridLength GetSize(GridLength childSize, double dimension, double delta)
        {
            if (!childSize.IsStar)
                return new GridLength(childSize.Value + delta, GridUnitType.Pixel);
            else
                return new GridLength(childSize.Value * (dimension + delta) / dimension, GridUnitType.Star);
        }

        private void OnSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Transforming two points and subtracting cancels any translation, leaving the drag
            // change as a vector in root-visual coordinates.
            var element = this.FindVisualTreeRoot() as Visual;
            var transform = this.TransformToAncestor(element);
            var deltaInRootCoord =
                    transform.Transform(new Point(e.HorizontalChange, e.VerticalChange)) -
                    transform.Transform(new Point());

            if (Orientation == Orientation.Horizontal)
            {
                // Clamped so the ghost stays fully inside the overlay, whose extent already
                // excludes both neighbours' minimum sizes.
                Canvas.SetLeft(_resizerGhost, MathHelper.MinMax(_initialStartPoint.X + deltaInRootCoord.X, 0.0, _resizerWindowHost.Width - _resizerGhost.Width));
            }
            else
            {
                Canvas.SetTop(_resizerGhost, MathHelper.MinMax(_initialStartPoint.Y + deltaInRootCoord.Y, 0.0, _resizerWindowHost.Height - _resizerGhost.Height));
            }
        }

        private void OnSplitterDragStarted(object sender, DragStartedEventArgs e)
        {
            var splitter = sender as LayoutGridResizerControl;

            ShowResizerOverlayWindow(splitter);
        }

        /// <summary>
        /// Builds a borderless, transparent, non-activated window covering only the span the
        /// splitter may move through. That span runs from the previous pane's minimum edge to the
        /// next pane's far edge minus its minimum.
        /// </summary>
        private void ShowResizerOverlayWindow(LayoutGridResizerControl splitter)
        {
            _resizerGhost = new Border { Background = splitter.BackgroundWhileDragging, Opacity = splitter.OpacityWhileDragging };

            var splitterIndex = InternalChildren.IndexOf(splitter);
            var prevChild = (FrameworkElement)InternalChildren[splitterIndex - 1];
            var nextChild = GetNextVisibleChild(splitterIndex);
            var prevChildActualSize = prevChild.TransformActualSizeToAncestor();
            var nextChildActualSize = nextChild.TransformActualSizeToAncestor();
            var prevChildModel = (ILayoutPositionableElementWithActualSize)((ILayoutControl)prevChild).Model;
            var nextChildModel = (ILayoutPositionableElementWithActualSize)((ILayoutControl)nextChild).Model;

            var initialLocation = prevChild.PointToScreenDPIWithoutFlowDirection(new Point());
            Size resizerWindowHostSize;

            if (Orientation == Orientation.Horizontal)
            {
                // For example, a previous pane 300 wide with DockMinWidth 50, a splitter 6 wide,
                // and a next pane 200 wide with DockMinWidth 40 give an overlay 250 + 6 + 160 =
                // 416 wide. It starts 50 past the previous pane's left edge.
                resizerWindowHostSize = new Size(prevChildActualSize.Width - prevChildModel.DockMinWidth + splitter.ActualWidth + nextChildActualSize.Width - nextChildModel.DockMinWidth, nextChildActualSize.Height);
                _resizerGhost.Width = splitter.ActualWidth;
                _resizerGhost.Height = resizerWindowHostSize.Height;
                initialLocation.Offset(prevChildModel.DockMinWidth, 0.0);
            }
            else
            {
                resizerWindowHostSize = new Size(prevChildActualSize.Width, prevChildActualSize.Height - prevChildModel.DockMinHeight + splitter.ActualHeight + nextChildActualSize.Height - nextChildModel.DockMinHeight);
                _resizerGhost.Height = splitter.ActualHeight;
                _resizerGhost.Width = resizerWindowHostSize.Width;
                initialLocation.Offset(0.0, prevChildModel.DockMinHeight);
            }

            // Splitter offset from the overlay origin; in the example above, a splitter starting
            // right after the 300-wide pane gives 300 - 50 = 250.
            _initialStartPoint = splitter.PointToScreenDPIWithoutFlowDirection(new Point()) - initialLocation;

            if (Orientation == Orientation.Horizontal)
                Canvas.SetLeft(_resizerGhost, _initialStartPoint.X);
            else
                Canvas.SetTop(_resizerGhost, _initialStartPoint.Y);

            var overlayContainer = new Canvas { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            overlayContainer.Children.Add(_resizerGhost);

            _resizerWindowHost = new Window
            {
                SizeToContent = SizeToContent.Manual,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                AllowsTransparency = true,
                Background = null,
                Width = resizerWindowHostSize.Width,
                Height = resizerWindowHostSize.Height,
                Left = initialLocation.X,
                Top = initialLocation.Y,
                ShowActivated = false,
                Content = overlayContainer
            };
            // The parent window is set through WindowHelper once the overlay has loaded.
            _resizerWindowHost.Loaded += (s, e) => WindowHelper.SetParentToMainWindowOf(_resizerWindowHost, this);
            _resizerWindowHost.Show();
        }

        /// <summary>
        /// Existing child controls are kept for models still present, so only new models get
        /// controls from the manager. Splitters must be inserted before definitions are written,
        /// because UpdateRowColDefinitions expects panes and splitters interleaved.
        /// </summary>
        private void UpdateChildren()
        {
            ILayoutControl[] previousChildren = Children.OfType<ILayoutControl>().ToArray();

            DetachOldSplitters();
            DetachPropertChangeHandler();
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            // With no root or manager, the grid stays empty until a later rebuild.
            if (_model == null || _model.Root == null)
                return;

            var manager = _model.Root.Manager;
            if (manager == null)
                return;

            foreach (var child in _model.Children)
            {
                // Controls are matched by model reference; a control whose model was removed is
                // dropped with the cleared children.
                var prevIndex = previousChildren.FirstOrDefault(childViewModel => childViewModel.Model == child);
                if (prevIndex != null)
                {
                    Children.Add((UIElement)prevIndex);
                    continue;
                }
                var childUiElement = manager.CreateUiElementForModel(child, _styleSource);
                Children.Add(childUiElement);
            }

            CreateSplitters();
            UpdateRowColDefinitions();
            AttachNewSplitters();
            AttachPropertyChangeHandler();
        }

        /// <summary>
        /// Writes one definition per child: pane definitions use their model's dock length and
        /// minimum, and splitter definitions use the splitter size. Three models over five children
        /// give P0,S,P1,S,P2 in columns 0 to 4. The last pane gets no following splitter, because
        /// childIndex has reached the last child. This relies on InternalChildren following the
        /// model order set by UpdateChildren.
        /// </summary>
        private void UpdateRowColDefinitions()
        {
            FixChildrenDockLengths();

            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            bool hasAnyChildren = _model.Children.Count > 0;

            if (Orientation == Orientation.Horizontal)
            {
                int columnIndex = 0, childIndex = 0;
                for (var i = 0; i < _model.Children.Count; i++)
                {
                    var child = _model.Children[i];
                    ColumnDefinitions.Add(new ColumnDefinition { Width = child.DockWidth, MinWidth = child.DockMinWidth });
                    SetColumn(InternalChildren[childIndex], columnIndex);
                    if (childIndex < InternalChildren.Count - 1)
                    {
                        childIndex++;
                        columnIndex++;
                        ColumnDefinitions.Add(new ColumnDefinition { Width = hasAnyChildren ? new GridLength(GridSplitterWidth) : new GridLength(0, GridUnitType.Pixel) });
                        SetColumn(InternalChildren[childIndex], columnIndex);
                    }
                    columnIndex++;
                    childIndex++;
                }
            }
            else
            {
                int rowIndex = 0, childIndex = 0;
                for (var i = 0; i < _model.Children.Count; i++)
                {
                    var child = _model.Children[i];
                    RowDefinitions.Add(new RowDefinition { Height = child.DockHeight, MinHeight = child.DockMinHeight });
                    SetRow(InternalChildren[childIndex], rowIndex);
                    if (childIndex < InternalChildren.Count - 1)
                    {
                        childIndex++;
                        rowIndex++;
                        RowDefinitions.Add(new RowDefinition { Height = hasAnyChildren ? new GridLength(GridSplitterHeight) : new GridLength(0, GridUnitType.Pixel) });
                        SetRow(InternalChildren[childIndex], rowIndex);
                    }
                    rowIndex++;
                    childIndex++;
                }
            }
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Weak event manager for LayoutGroupBase.ChildrenTreeChanged: StartListening hooks a
        /// source's event, and DeliverEvent passes each raise to the listeners' ReceiveWeakEvent.
        /// </summary>
        private sealed class ChildrenTreeChangedEventManager : WeakEventManager
        {
            /// <summary>
            /// Created on first use and registered with WeakEventManager, so one instance serves
            /// every group.
            /// </summary>
            private static ChildrenTreeChangedEventManager CurrentManager
            {
                get
                {
                    var managerType = typeof(ChildrenTreeChangedEventManager);
                    var manager = (ChildrenTreeChangedEventManager)GetCurrentManager(managerType);
                    if (manager == null)
                    {
                        manager = new ChildrenTreeChangedEventManager();
                        SetCurrentManager(managerType, manager);
                    }
                    return manager;
                }
            }

            public static void AddListener(LayoutGroupBase source, IWeakEventListener listener)
            {
                CurrentManager.ProtectedAddListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                ((LayoutGroupBase)source).ChildrenTreeChanged += OnEventRaised;
            }

            protected override void StopListening(object source)
            {
                ((LayoutGroupBase)source).ChildrenTreeChanged -= OnEventRaised;
            }

            private void OnEventRaised(object sender, ChildrenTreeChangedEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        #endregion Nested Types
    }
}
