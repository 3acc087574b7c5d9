/*
 * Keeps a ScrollViewer's content position when its control template changes. A notifier watches
 * TemplateProperty from attach until detach, and each reported change re-applies the viewer's
 * current horizontal and vertical offsets.
 */
using System;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class ScrollViewerRememberContentPositionOnTemplateChangeBehavior : Behavior<System.Windows.Controls.ScrollViewer>
    {
        private DependencyPropertyChangeNotifier _templateNotifier;

        protected override void OnAttached()
        {
            base.OnAttached();

            _templateNotifier = new DependencyPropertyChangeNotifier(AssociatedObject, Control.TemplateProperty, true);
            // AdjustOffset runs for each template change the notifier reports while the behavior
            // stays attached.
            _templateNotifier.ValueChanged += AdjustOffset;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // The handler is removed before the notifier reference is dropped, so AdjustOffset
            // stops running after detach.
            _templateNotifier.ValueChanged -= AdjustOffset;
            _templateNotifier = null;
        }

        /// <summary>
        /// Re-applies the offsets the viewer holds when the template changes, so the content keeps
        /// its position under the new template.
        /// </summary>
        private void AdjustOffset(object sender, EventArgs e)
        {
            AssociatedObject.ScrollToHorizontalOffset(AssociatedObject.HorizontalOffset);
            AssociatedObject.ScrollToVerticalOffset(AssociatedObject.VerticalOffset);
        }
    }
}
