/*
 * Gives one LayoutAnchorable a tab header whose mouse handling is attached to a separate element,
 * DragElementEventSource, not to the control itself. A static field records the tab under a
 * pressed left button, and entering another tab while the button is still down moves that tab's
 * model to the entered tab's position. Releasing the button clears the record and activates the
 * anchorable. Title editing is driven through the model's IsEditingTitle, while the TabEditor
 * value sets IsTitleEditorOpen, which OnKeyDown checks first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVan.Controls.TabViewControl;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>
    /// Tab header for one anchorable. Dragging it over a sibling tab in the same pane reorders the
    /// tabs. A double-click ends the pane's other tabs' title edits and starts editing its own
    /// title, which the template's PART_TitleEditor shows while the pane's TabEditor is this tab:
    /// Enter stores the text as the title override, Escape drops it.
    /// </summary>
    internal sealed class LayoutAnchorableTabItem : Control
    {
        #region Properties

        /// <summary>
        /// AddOwner reuses the pane control's registration, so both types share one property
        /// identity and default.
        /// </summary>
        public static readonly DependencyProperty AnchorableHeaderTemplateProperty =
            LayoutAnchorablePaneControl.AnchorableHeaderTemplateProperty.AddOwner(
                typeof(LayoutAnchorableTabItem));

        public static readonly DependencyProperty AnchorableHeaderTemplateSelectorProperty =
            LayoutAnchorablePaneControl.AnchorableHeaderTemplateSelectorProperty.AddOwner(
                typeof(LayoutAnchorableTabItem));

        /// <summary>
        /// Element whose mouse events drive reordering and activation; the change callback moves
        /// the handlers from the old element to the new one.
        /// </summary>
        public static readonly DependencyProperty DragElementEventSourceProperty =
            DependencyProperty.Register(nameof(DragElementEventSource), typeof(UIElement),
                typeof(LayoutAnchorableTabItem), new PropertyMetadata(null, OnEventSourceChanged));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(LayoutAnchorable), typeof(LayoutAnchorableTabItem),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Its change callback recomputes IsTitleEditorOpen.
        /// </summary>
        public static readonly DependencyProperty TabEditorProperty =
            TabViewControl.TabEditorProperty.AddOwner(typeof(LayoutAnchorableTabItem),
                new PropertyMetadata(null, OnTabEditorChanged));

        /// <summary>
        /// True only while TabEditor is this tab's Model; OnKeyDown ignores Enter and Escape
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty IsTitleEditorOpenProperty =
            DependencyProperty.Register(nameof(IsTitleEditorOpen), typeof(bool), typeof(LayoutAnchorableTabItem),
                new PropertyMetadata(false));

        private TextBox _titleEditor;

        /// <summary>
        /// Points the default style key at this type so its theme style is applied.
        /// </summary>
        static LayoutAnchorableTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutAnchorableTabItem),
                new FrameworkPropertyMetadata(typeof(LayoutAnchorableTabItem)));
        }

        public LayoutAnchorable Model
        {
            get { return (LayoutAnchorable)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public DataTemplate AnchorableHeaderTemplate
        {
            get { return (DataTemplate)GetValue(AnchorableHeaderTemplateProperty); }
            set { SetValue(AnchorableHeaderTemplateProperty, value); }
        }

        public DataTemplateSelector AnchorableHeaderTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(AnchorableHeaderTemplateSelectorProperty); }
            set { SetValue(AnchorableHeaderTemplateSelectorProperty, value); }
        }

        public UIElement DragElementEventSource
        {
            get { return (UIElement)GetValue(DragElementEventSourceProperty); }
            set { SetValue(DragElementEventSourceProperty, value); }
        }

        public ITabEditorViewModel TabEditor
        {
            get { return (ITabEditorViewModel)GetValue(TabEditorProperty); }
            set { SetValue(TabEditorProperty, value); }
        }

        public bool IsTitleEditorOpen
        {
            get { return (bool)GetValue(IsTitleEditorOpenProperty); }
            set { SetValue(IsTitleEditorOpenProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Static, so at most one tab is recorded as dragged across all instances: set on left
        /// button down and cleared on button up or on a move without the button pressed.
        /// </summary>
        private static LayoutAnchorableTabItem _draggingItem;

        internal static LayoutAnchorableTabItem GetDraggingItem()
        {
            return _draggingItem;
        }

        internal static void ResetDraggingItem()
        {
            _draggingItem = null;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a TextBox named PART_TitleEditor; the next line uses it
            // directly.
            _titleEditor = (TextBox)GetTemplateChild("PART_TitleEditor");
            _titleEditor.IsVisibleChanged += OnTitleEditorIsVisibleChanged;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!Model.IsEditAllowed)
                return;
            // Only LayoutAnchorable siblings are touched, and Model.Parent must be set.
            foreach (var other in Model.Parent.Children.OfType<LayoutAnchorable>().Where(c => c != Model))
                other.IsEditingTitle = false;
            Model.IsEditingTitle = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Other keys, and any key while the editor is closed, pass through unhandled.
            if (!IsTitleEditorOpen || (e.Key != Key.Enter && e.Key != Key.Escape))
                return;
            if (e.Key == Key.Enter)
            {
                // The edited text becomes the tab's title first, so setting the override flag
                // stores that text as the override.
                _titleEditor.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                Model.IsTitleOverriden = true;
            }
            // Escape skips UpdateSource, so the typed text stays only in the TextBox and the title
            // is unchanged.
            Model.IsEditingTitle = false;
            e.Handled = true;
        }

        private static void OnTabEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = (LayoutAnchorableTabItem)d;
            // Compared by reference with this tab's Model: that value opens the editor, and any
            // other value, including null, closes it.
            tabItem.IsTitleEditorOpen = e.NewValue == tabItem.Model;
        }

        /// <summary>
        /// An opened editor starts from the tab's current title, selected and focused.
        /// </summary>
        private static void OnTitleEditorIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var titleEditor = (TextBox)sender;
            if (!titleEditor.IsVisible)
                return;
            // Reloading from the source drops text left behind by an earlier Escape, which never
            // pushed it back.
            titleEditor.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            titleEditor.SelectAll();
            titleEditor.Focus();
        }

        private static void OnEventSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LayoutAnchorableTabItem)d).OnEventSourceChanged((UIElement)e.OldValue, (UIElement)e.NewValue);
        }

        /// <summary>
        /// For example, with children [A,B,C], dragging A into C calls MoveChild(0, 2); IndexOf
        /// runs on a list snapshot of the parent's children.
        /// </summary>
        private void TabItemOnMouseEnter(object sender, MouseEventArgs e)
        {
            if (_draggingItem != null
                && _draggingItem != this
                && e.LeftButton == MouseButtonState.Pressed)
            {
                var parentPane = Model.Parent;
                var children = parentPane.Children.ToList();

                var parent = (ILayoutPane)Model.Parent;
                parent.MoveChild(children.IndexOf(_draggingItem.Model), children.IndexOf(Model));
            }
        }

        private void TabItemOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hooked as a Preview event, so it fires even when an inner element handles the click.
            _draggingItem = this;
        }

        /// <summary>
        /// Also a Preview event; a plain click without a drag ends here too, so it activates the
        /// anchorable.
        /// </summary>
        private void TabItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _draggingItem = null;
            Model.IsActive = true;
        }

        private void TabItemMouseMove(object sender, MouseEventArgs e)
        {
            // A button released elsewhere never reaches the up handler, so a move with the button
            // up clears the stale record.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _draggingItem = null;
            }
        }

        /// <summary>
        /// Unhooks the old element before hooking the new one, so each element carries the handlers
        /// only while it is the source.
        /// </summary>
        private void OnEventSourceChanged(UIElement oldValue, UIElement newValue)
        {
            if (oldValue != null)
            {
                oldValue.MouseMove -= TabItemMouseMove;
                oldValue.PreviewMouseLeftButtonUp -= TabItemMouseLeftButtonUp;
                oldValue.PreviewMouseLeftButtonDown -= TabItemOnMouseLeftButtonDown;
                oldValue.MouseEnter -= TabItemOnMouseEnter;
            }
            if (newValue != null)
            {
                newValue.MouseMove += TabItemMouseMove;
                newValue.PreviewMouseLeftButtonUp += TabItemMouseLeftButtonUp;
                newValue.PreviewMouseLeftButtonDown += TabItemOnMouseLeftButtonDown;
                newValue.MouseEnter += TabItemOnMouseEnter;
            }
        }

        #endregion Methods
    }
}
