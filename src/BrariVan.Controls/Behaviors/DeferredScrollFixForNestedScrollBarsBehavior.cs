using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Fixes a WPF issue with nested scroll bars.  In this severe case, the child
    /// scroller is at full scroll, and you try and _decrease_ the offset of the 
    /// outer scroller.
    /// </summary>
    public class DeferredScrollFixForNestedScrollBarsBehavior : Behavior<UIElement> {

        /// <summary>
        /// The two deferred-scroll commands are bound with no execute handler, so they can never be
        /// carried out by this element or anything inside it.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.CommandBindings.Add(new CommandBinding(ScrollBar.DeferScrollToVerticalOffsetCommand, null, CanExecute));
            AssociatedObject.CommandBindings.Add(new CommandBinding(ScrollBar.DeferScrollToHorizontalOffsetCommand, null, CanExecute));
        }

        /// <summary>
        /// Marking the query handled with CanExecute left false stops it from routing further, so
        /// the deferred scroll is refused rather than passed on to an outer handler.
        /// </summary>
        private void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.Handled = true;
        }
    }
}
