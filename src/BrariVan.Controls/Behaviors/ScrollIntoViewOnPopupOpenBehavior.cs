/*
 * When a popup inside a DataGrid opens, scrolls the grid so that TargetItem and TargetColumn are
 * visible, then nudges the popup so it is placed again against the moved content. The DataGrid is
 * found once when the behavior is attached; without one, no Opened handler is added.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScrollIntoViewOnPopupOpenBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty TargetColumnProperty =
            DependencyProperty.Register(nameof(TargetColumn), typeof(DataGridColumn),
                                        typeof(ScrollIntoViewOnPopupOpenBehavior));

        public static readonly DependencyProperty TargetItemProperty =
            DependencyProperty.Register(nameof(TargetItem), typeof(object),
                                        typeof(ScrollIntoViewOnPopupOpenBehavior));

        private DataGrid _dataGrid;

        public DataGridColumn TargetColumn
        {
            get => (DataGridColumn)GetValue(TargetColumnProperty);
            set => SetValue(TargetColumnProperty, value);
        }

        public object TargetItem
        {
            get => GetValue(TargetItemProperty);
            set => SetValue(TargetItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // If no DataGrid ancestor exists, the method returns before subscribing, and
            // PopupOpened never runs.
            if (!ViewUtilities.TryFindParentInVisualTree(AssociatedObject, out _dataGrid))
            {
                return;
            }

            AssociatedObject.Opened += PopupOpened;
        }

        protected override void OnDetaching()
        {
            // Removing a handler that was never added is a no-op, so this is fine for the early
            // return in OnAttached too.
            AssociatedObject.Opened -= PopupOpened;
            base.OnDetaching();
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            if (_dataGrid != null)
            {
                _dataGrid.ScrollIntoView(TargetItem, TargetColumn);
                // Changing HorizontalOffset makes the popup recompute its position; moving it by 1
                // and back forces that recompute after the scroll, because setting the same value
                // would not register a change.
                var currentHorizontalOffset = AssociatedObject.HorizontalOffset;
                AssociatedObject.HorizontalOffset = currentHorizontalOffset + 1d;
                AssociatedObject.HorizontalOffset = currentHorizontalOffset;
            }
        }
    }
}
