/*
 * Marks each PreviewMouseDoubleClick on the attached button as handled, so later handlers that
 * skip handled events never see it. The Click and mouse-down events are not touched.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
	public class DisableDoubleClickBehavior : Behavior<Button>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.PreviewMouseDoubleClick += AssociatedObjectOnPreviewMouseDoubleClick;
		}

		/// <summary>
		/// Only the Handled flag is set; the event keeps routing.
		/// </summary>
		private void AssociatedObjectOnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			mouseButtonEventArgs.Handled = true;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.PreviewMouseDoubleClick -= AssociatedObjectOnPreviewMouseDoubleClick; // unregister event, will cause memory leak otherwise
			base.OnDetaching();
		}
	}
}
