using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	/// <summary>
	/// Closes a popup on a left or right click outside both popup and placement target, or when its
	/// window deactivates. Subscriptions live only while the popup is open.
	/// </summary>
	public class ClosePopupOnOuterClickBehavior : Behavior<Popup>
	{
		readonly SerialDisposable _mouseSubscription = new SerialDisposable();

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Opened += PopupOpened;
			AssociatedObject.Closed += PopupClosed;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.Opened -= PopupOpened;
			AssociatedObject.Closed -= PopupClosed;
		}

		void PopupOpened(object sender, EventArgs e)
		{
			// Drops any subscription from an earlier opening before building a new one.
			_mouseSubscription.Disposable = Disposable.Empty;

			UIElement targetOwner = AssociatedObject.PlacementTarget;
			Window wnd = ViewUtilities.GetWindow(targetOwner);

			// With no window found, the popup is never closed by this behavior.
			if(wnd != null)
			{
				// Allow the popup to close when clicking outside
				// - Event PreviewMouseDown is used to detect when we use the menu button itself to close the popup. If we don't use this event
				//   we will have problems closing the popup by clicking on the menu button.
				// - Event PreviewMouseUp is used to close the popup when clicking outside. I wasn't able to use event LostFocus (or others),
				//   because moving the window would trigger them.
				var down = Observable.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(h => wnd.PreviewMouseDown += h, h => wnd.PreviewMouseDown -= h);
				var up = Observable.FromEventPattern<MouseButtonEventHandler, MouseButtonEventArgs>(h => wnd.PreviewMouseUp += h, h => wnd.PreviewMouseUp -= h);
				var outsideClicks = Observable.Merge(down, up)
					.Where(evt => evt.EventArgs.ChangedButton == MouseButton.Left || evt.EventArgs.ChangedButton == MouseButton.Right)
					.Where(evt => !IsMouseInsidePopupOrTarget(targetOwner, evt.EventArgs))
					.Select(evt => Unit.Default);
				var windowDeactivations = Observable.FromEventPattern<EventHandler, EventArgs>(h => wnd.Deactivated += h, h => wnd.Deactivated -= h)
					.Select(evt => Unit.Default);
				_mouseSubscription.Disposable = Observable.Merge(outsideClicks, windowDeactivations).Subscribe(x => OnMouseEvent());
			}
		}

		void PopupClosed(object sender, EventArgs e)
		{
			_mouseSubscription.Disposable = Disposable.Empty;
		}

		void OnMouseEvent()
		{
			AssociatedObject.IsOpen = false;
		}

		bool IsMouseInsidePopupOrTarget(UIElement targetOwner, MouseButtonEventArgs mouseEventArgs)
		{
			// A hit on the placement target counts as inside, so a click on the toggling button is
			// left to the button.
			IInputElement hitTest = targetOwner.InputHitTest(mouseEventArgs.GetPosition(targetOwner));
			if(hitTest != null)
			{
				return true;
			}

			var mouseEventSource = mouseEventArgs.OriginalSource as FrameworkElement;
			if(mouseEventSource != null)
			{
				// Clicks inside the popup arrive through its own window, so the source element is
				// checked against the popup's tree.
				return ViewUtilities.IsParentOf(AssociatedObject, mouseEventSource);
			}

			return false;
		}
	}
}
