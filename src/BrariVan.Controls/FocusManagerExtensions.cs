using System.Windows;
using BrariVan.Common;

namespace BrariVan.Controls
{
	/// <summary>
	/// Provides Dependency Property to set focus.
	/// IsFocused property can be set to set the focus to a control that is focusable
	/// </summary>
	public static class FocusManagerExtensions
	{
		/// <summary>
		/// IsFocused property to set or reset to set focus on a particular control.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty =
			DependencyProperty.RegisterAttached("IsFocused",
			typeof(bool?), typeof(FocusManagerExtensions),
			new FrameworkPropertyMetadata(IsFocusedChanged));

		#region Public API

		/// <summary>
		/// Getter
		/// </summary>
		/// <param name="element">A focusable element</param>
		/// <returns>True if it has focus</returns>
		public static bool? GetIsFocused(DependencyObject element)
		{
			element.ArgumentIsNotNull("element");
			return (bool?)element.GetValue(IsFocusedProperty);
		}

		/// <summary>
		/// Setter
		/// </summary>
		/// <param name="element">A focusable element</param>
		/// <param name="value">True to set focus, otherwise false</param>
		public static void SetIsFocused(DependencyObject element, bool? value)
		{
			element.ArgumentIsNotNull("element");
			element.SetValue(IsFocusedProperty, value);
		}

		#endregion

		#region Private Properties & Event callbacks

		private static void IsFocusedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			// Throws InvalidCastException if the property is attached to an element that is not a
			// FrameworkElement.
			var element = (FrameworkElement)dependencyObject;
			// Handlers are attached on the first change away from null and removed when the value
			// is set back to null, so each element holds them at most once.
			if (e.OldValue == null)
			{
				element.GotFocus += OnElementGotFocus;
				element.LostFocus += OnElementLostFocus;
			}
			if (e.NewValue == null)
			{
				element.GotFocus -= OnElementGotFocus;
				element.LostFocus -= OnElementLostFocus;
				return;
			}
			// Only true moves focus, and false does not take focus away. Later focus changes write
			// the value back through the handlers, keeping a two-way binding in step.
			if ((bool)e.NewValue)
				element.Focus();
		}

		/// <summary>
		/// Setting true while the value is already true raises no change, so this does not call
		/// Focus again.
		/// </summary>
		private static void OnElementGotFocus(object sender, RoutedEventArgs e)
		{
			((FrameworkElement)sender).SetValue(IsFocusedProperty, true);
		}

		private static void OnElementLostFocus(object sender, RoutedEventArgs e)
		{
			((FrameworkElement)sender).SetValue(IsFocusedProperty, false);
		}
		#endregion
	}
}
