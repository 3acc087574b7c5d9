using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
	public class DragMoveBehaviour : Behavior<Window>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			// A press that a child element marks handled, such as a button's, never reaches this
			// handler and starts no drag.
			AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown; // unregister event, will cause memory leak otherwise
			base.OnDetaching();
		}

		private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			try
			{
				// DragMove throws if the button is not down. The button can still be released
				// before the call, so the catch stays.
				if (Mouse.LeftButton != MouseButtonState.Pressed) return;
				AssociatedObject?.DragMove();
			}
			catch (System.InvalidOperationException)
			{
				// left button wasn't down; mouse was likely released
				// while a context menu was open.
			}
		}
	}
}
