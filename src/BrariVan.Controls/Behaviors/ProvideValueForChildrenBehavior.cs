using System;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Controls.Utilities;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Attached to a Panel and forwards the specified DependencyProperty value
    /// to all children of the panel. This is useful when you want attach a behavior
    /// to DependencyProperty on the panel, and have the behavior forwarded to the children.
    /// </summary>
    internal class ProvideValueForChildrenBehavior : PanelBehavior<Panel>
    {
        /// <summary>
        /// Holds a DependencyProperty identifier, not a value. It must be set before the behavior
        /// attaches, because OnAttached and every child call read it.
        /// </summary>
        public static readonly DependencyProperty PropertyToProvideProperty =
            DependencyProperty.Register(nameof(PropertyToProvide), typeof(DependencyProperty), typeof(ProvideValueForChildrenBehavior), new PropertyMetadata(null));

        public DependencyProperty PropertyToProvide
        {
            get { return (DependencyProperty)GetValue(PropertyToProvideProperty); }
            set { SetValue(PropertyToProvideProperty, value); }
        }

        /// <summary>
        /// Provide for any attached children, along with setting up listener for any
        /// changes to the DependencyProperty value so that newly added children
        /// will get the appropriate value as well.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // AttachChild copies the value only once per child. This handler pushes later changes
            // of the panel's value to every current child.
            AssociatedObject.AddPropertyChangedHandler(PropertyToProvide, OnPropertyValueChanged);
        }

        protected override void AttachChild(UIElement child)
        {
            // Takes the panel's value as it is now; later changes arrive through
            // OnPropertyValueChanged.
            child.SetValue(PropertyToProvide, AssociatedObject.GetValue(PropertyToProvide));
        }

        protected override void DetachChild(UIElement child)
        {
            // ClearValue removes the local value, so the child falls back to its own style,
            // default or inherited value.
            child.ClearValue(PropertyToProvide);
        }

        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            foreach (UIElement child in AssociatedObject.Children)
            {
                // Null entries in Children are skipped.
                if (child != null)
                {
                    child.SetValue(PropertyToProvide, AssociatedObject.GetValue(PropertyToProvide));
                }
            }
        }
    }
}
