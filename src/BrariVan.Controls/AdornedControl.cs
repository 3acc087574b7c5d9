/*
 * Shows AdornerContent in the adorner layer above this control, or above AdornedElement when that
 * is set, while IsAdornerVisible is true. Changes to visibility, content, offsets or adorned
 * element, as well as template application and Loaded, all lead to RequestShowOrHideAdorner, and
 * Unloaded removes the adorner. Nested AdornedControls coordinate so that the outermost one
 * requesting visibility wins. Showing hides visible descendants, and hiding hands the display down
 * to the nearest descendants that request it. Each instance keeps its adorner and the layer it was
 * added to, and clears both together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BrariVan.Controls
{
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof (bool), typeof (AdornedControl),
                new FrameworkPropertyMetadata(false, IsAdornerVisiblePropertyChanged));

        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.Register("AdornerContent", typeof (FrameworkElement), typeof (AdornedControl),
                new FrameworkPropertyMetadata(AdornerContentPropertyChanged));

        /// <summary>
        /// AdornerPlacement, like IsWidthSynchronized and IsHeightSynchronized, has no change
        /// callback, so a new value is used only the next time the adorner is built.
        /// </summary>
        public static readonly DependencyProperty AdornerPlacementProperty =
            DependencyProperty.Register("AdornerPlacement", typeof (AdornerPlacement), typeof (AdornedControl),
                new FrameworkPropertyMetadata(AdornerPlacement.Inside));

        public static readonly DependencyProperty AdornerOffsetXProperty =
            DependencyProperty.Register("AdornerOffsetX", typeof (double), typeof (AdornedControl),
                new FrameworkPropertyMetadata(AdornerElementDecorationPropertyChanged));

        public static readonly DependencyProperty AdornerOffsetYProperty =
            DependencyProperty.Register("AdornerOffsetY", typeof (double), typeof (AdornedControl),
                new FrameworkPropertyMetadata(AdornerElementDecorationPropertyChanged));

        public static readonly DependencyProperty AdornedElementProperty =
            DependencyProperty.Register("AdornedElement", typeof (FrameworkElement), typeof (AdornedControl),
                new FrameworkPropertyMetadata(AdornerElementDecorationPropertyChanged));

        public static readonly DependencyProperty IsWidthSynchronizedProperty =
            DependencyProperty.Register("IsWidthSynchronized", typeof (bool), typeof (AdornedControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsHeightSynchronizedProperty =
            DependencyProperty.Register("IsHeightSynchronized", typeof (bool), typeof (AdornedControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Non-null only while an adorner is actually in the layer. IsRealVisible reads this field,
        /// unlike IsAdornerVisible, which is just the request.
        /// </summary>
        private FrameworkElementAdorner _adorner;
        /// <summary>
        /// Looked up on show and cleared on hide, so each show fetches the layer again.
        /// </summary>
        private AdornerLayer _adornerLayer;

        static AdornedControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (AdornedControl),
                new FrameworkPropertyMetadata(typeof (AdornedControl)));
        }

        public AdornedControl()
        {
            // The adorner content is hosted in the adorner layer rather than under this control,
            // so its DataContext is copied across on every change instead of being inherited.
            DataContextChanged += AdornedControlDataContextChanged;
            Loaded += AdornedControlLoaded;
            // Unloading only removes the adorner and leaves IsAdornerVisible as set, so a later
            // Loaded shows it again.
            Unloaded += AdornedControlUnloaded; 
        }

        public bool IsAdornerVisible
        {
            get => (bool) GetValue(IsAdornerVisibleProperty);
            set => SetValue(IsAdornerVisibleProperty, value);
        }

        public FrameworkElement AdornerContent
        {
            get => (FrameworkElement) GetValue(AdornerContentProperty);
            set => SetValue(AdornerContentProperty, value);
        }

        public FrameworkElement AdornedElement
        {
            get => (FrameworkElement) GetValue(AdornedElementProperty);
            set => SetValue(AdornedElementProperty, value);
        }

        public FrameworkElementAdorner Adorner => _adorner;

        public AdornerPlacement AdornerPlacement
        {
            get => (AdornerPlacement) GetValue(AdornerPlacementProperty);
            set => SetValue(AdornerPlacementProperty, value);
        }

        public double AdornerOffsetX
        {
            get => (double) GetValue(AdornerOffsetXProperty);
            set => SetValue(AdornerOffsetXProperty, value);
        }

        public double AdornerOffsetY
        {
            get => (double) GetValue(AdornerOffsetYProperty);
            set => SetValue(AdornerOffsetYProperty, value);
        }

        public bool IsWidthSynchronized
        {
            get => (bool) GetValue(IsWidthSynchronizedProperty);
            set => SetValue(IsWidthSynchronizedProperty, value);
        }

        public bool IsHeightSynchronized
        {
            get => (bool) GetValue(IsHeightSynchronizedProperty);
            set => SetValue(IsHeightSynchronizedProperty, value);
        }

        internal bool IsRealVisible => _adorner != null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RequestShowOrHideAdorner();
        }

        private static void IsAdornerVisiblePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var d = (AdornedControl) o;
            d.RequestShowOrHideAdorner();
        }

        private static void AdornerContentPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var d = (AdornedControl) o;
            d.RequestShowOrHideAdorner();
        }

        private static void AdornerElementDecorationPropertyChanged(DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            var d = (AdornedControl) o;
            d.RequestShowOrHideAdorner();
        }

        private void AdornedControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdornerDataContext();
        }

        private void AdornedControlLoaded(object sender, RoutedEventArgs e)
        {
            RequestShowOrHideAdorner();
        }

        private void AdornedControlUnloaded(object sender, RoutedEventArgs e)
        {
            HideAdornerInternal();
        }

        private void UpdateAdornerDataContext()
        {
            // Overwrites any DataContext set on AdornerContent itself. With no content, nothing
            // happens.
            if (AdornerContent != null)
                AdornerContent.DataContext = DataContext;
        }

        private void RequestShowOrHideAdorner()
        {
            if (IsAdornerVisible)
                RequestShow();
            else
                RequestHide();
        }

        private void RequestShow()
        {
            // A visible ancestor takes precedence: the request stays recorded in IsAdornerVisible,
            // and nothing is shown until that ancestor hides.
            if (!IsParentAdornerVisible())
            {
                // Visible descendants are hidden first, so two nested adorners are never shown at
                // the same time through this path.
                HideChildrenAdorners();
                ShowAdornerInternal();
            }
        }

        /// <summary>
        /// After hiding, unless a visible ancestor blocks them, the nearest descendants that request
        /// visibility are shown. Deeper ones under them stay hidden.
        /// </summary>
        private void RequestHide()
        {
            HideAdornerInternal();
            // Example: A is visible, and B inside it requests visibility but is blocked. When A
            // hides and no ancestor of A is visible, B is shown.
            if (!IsParentAdornerVisible())
                ShowFirstLevelChildren();
        }

        private void HideChildrenAdorners()
        {
            FilterAndProcessChildAdorners(i => i.IsRealVisible, i => i.HideAdornerInternal());
        }

        private void ShowFirstLevelChildren()
        {
            FilterAndProcessChildAdorners(i => i.IsAdornerVisible, i => i.ShowAdornerInternal());
        }

        /// <summary>
        /// Breadth-first walk from this control through each AdornedControl's Content.
        /// AdornedControls returned by the helper that pass filter get processAction and are not
        /// searched further. Those that fail are queued so their own Content is searched. Example:
        /// B, not requesting visibility, contains C, which does; showing first-level children
        /// enqueues B and then shows C.
        /// </summary>
        private void FilterAndProcessChildAdorners(Func<AdornedControl, bool> filter,
            Action<AdornedControl> processAction)
        {
            var queue = new Queue<AdornedControl>();
            queue.Enqueue(this);

            while (queue.Count != 0)
            {
                var adorner = queue.Dequeue();

                // Only Content is searched, so a control whose Content is not a FrameworkElement
                // contributes no children.
                if (adorner.Content is FrameworkElement frameworkElement)
                {
                    var children = ViewUtilities.FindChildrenOfTypeNonRecursiveAndStop<AdornedControl>(frameworkElement)
                        .ToArray();
                    foreach (var child in children.Where(filter))
                        processAction(child);
                    foreach (var child in children.Where(i => !filter(i))) queue.Enqueue(child);
                }
            }
        }


        private bool IsParentAdornerVisible()
        {
            var currentControl = this;

            // Climbs through every ancestor AdornedControl the helper reports, not just the
            // nearest. It checks the requested IsAdornerVisible rather than whether an adorner is
            // really shown.
            while (ViewUtilities.TryFindParentInVisualTree(currentControl, out AdornedControl parentControl))
            {
                if (parentControl.IsAdornerVisible)
                    return true;
                currentControl = parentControl;
            }

            return false;
        }

        private void ShowAdornerInternal()
        {
            // An existing adorner is removed and rebuilt, so changed offsets, adorned element or
            // content take effect.
            if (_adorner != null)
                HideAdornerCore();

            if (AdornerContent != null)
            {
                if (_adornerLayer == null)
                    _adornerLayer = AdornerLayer.GetAdornerLayer(this);

                if (_adornerLayer != null)
                {
                    UpdateAdornerDataContext();

                    // With AdornedElement unset, the adorner is placed over this control itself.
                    _adorner = new FrameworkElementAdorner(AdornerContent, AdornedElement ?? this, AdornerPlacement,
                        AdornerOffsetX, AdornerOffsetY, IsWidthSynchronized, IsHeightSynchronized);
                    _adornerLayer.Add(_adorner);
                }
            }
        }

        private void HideAdornerInternal()
        {
            // HideAdornerCore dereferences both fields, so hiding when nothing is shown does
            // nothing.
            if (_adornerLayer == null || _adorner == null)
                return;

            HideAdornerCore();
        }

        private void HideAdornerCore()
        {
            // Callers must ensure both fields are non-null. ShowAdornerInternal checks only
            // _adorner, which holds because _adorner is set only together with the layer.
            _adornerLayer.Remove(_adorner);
            _adorner.DisconnectChild();

            _adorner = null;
            _adornerLayer = null;
        }
    }
}
