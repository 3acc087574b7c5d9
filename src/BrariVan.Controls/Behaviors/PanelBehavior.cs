/*
 * Lets a derived behavior react to children being added to or removed from a panel: it tracks the
 * children it has already handed to AttachChild in a set and hands departed ones to DetachChild.
 * The current children are taken when the behavior attaches, and then on every LayoutUpdated the
 * panel's children are compared with the set in both directions. Detaching unhooks the event first
 * and then releases every tracked child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public abstract class PanelBehavior<TPanel> : Behavior<TPanel>
        where TPanel : Panel
    {
        /// <summary>
        /// Children that AttachChild has already received, so no child is attached twice and
        /// DetachChild only gets children that were attached.
        /// </summary>
        private readonly HashSet<UIElement> _children = new HashSet<UIElement>();

        protected abstract void AttachChild(UIElement child);

        protected abstract void DetachChild(UIElement child);

        protected override void OnAttached()
        {
            base.OnAttached();
            foreach (UIElement child in AssociatedObject.Children)
            {
                _children.Add(child);
                AttachChild(child);
            }

            AssociatedObject.LayoutUpdated += AssociatedObjectLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LayoutUpdated -= AssociatedObjectLayoutUpdated;
            base.OnDetaching();
            foreach (UIElement child in _children)
                DetachChild(child);
            _children.Clear();
        }

        private void AssociatedObjectLayoutUpdated(object sender, EventArgs e)
        {
            // New children are those in the panel but not in the set; the set is copied first
            // because it is changed inside the loop.
            foreach (var child in AssociatedObject.Children.Cast<UIElement>().Except(_children.ToArray()).Where(i => i != null))
            {
                _children.Add(child);
                AttachChild(child);
            }

            // ToArray collects the departed children before the loop, because removing them from
            // the set while Except still enumerates it would fail.
            foreach (var child in _children.Except(AssociatedObject.Children.Cast<UIElement>()).Where(i => i != null).ToArray())
            {
                DetachChild(child);
                _children.Remove(child);
            }
        }
    }
}
