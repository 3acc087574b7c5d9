/*
 * When the associated button is clicked, looks for the nearest MenuItem above it in the visual or
 * logical tree and raises a synthetic left-button MouseUp on it, as if the mouse had been released
 * over that item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class CloseMenuOnClickBehavior : Behavior<Button>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Click += AssociatedObjectClick;
		}

		void AssociatedObjectClick(object sender, RoutedEventArgs e)
		{
			MenuItem parentMenuItem;
			ViewUtilities.TryFindParentInVisualAndLogicalTree(AssociatedObject, out parentMenuItem);

			if(parentMenuItem != null)
			{
				parentMenuItem.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.MouseUpEvent });
			}
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Click -= AssociatedObjectClick;
			base.OnDetaching();
		}
	}
}
