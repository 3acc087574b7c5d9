/*
 * Closes the window that holds the attached button when the button is clicked; Click is hooked on
 * attach and unhooked on detach.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
	public class CloseWindowButtonBehavior : Behavior<ButtonBase>
	{
		private Window _parentWindow;
		private Window ParentWindow
		{
			// The first Window among the visual ancestors is cached, but a null result is not, so
			// the lookup runs again on later clicks until a window is found.
			get { return _parentWindow ?? (_parentWindow = AssociatedObject.EnumerateVisualAncestors().OfType<Window>().FirstOrDefault()); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Click += AssociatedObjectClick;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.Click -= AssociatedObjectClick; // unregister event, will cause memory leak otherwise
		}

		private void AssociatedObjectClick(object sender, RoutedEventArgs e)
		{
			if(ParentWindow != null)
			{
				ParentWindow.Close();
			}
		}
	}
}
