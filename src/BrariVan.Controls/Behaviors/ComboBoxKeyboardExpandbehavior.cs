/*
 * Opens a ComboBox's drop-down when Down, Up or Space is pressed while it is closed; the key event
 * is not marked handled, so the ComboBox still processes it afterwards.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class ComboBoxKeyboardExpandbehavior : Behavior<ComboBox>
	{
		public ComboBoxKeyboardExpandbehavior()
		{
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewKeyDown += ExpandDropDownHandler;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.PreviewKeyDown -= ExpandDropDownHandler;
		}

		void ExpandDropDownHandler(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Down ||
					e.Key == Key.Space ||
					e.Key == Key.Up)
			{
				if(!AssociatedObject.IsDropDownOpen)
				{
					AssociatedObject.IsDropDownOpen = true;
				}
			}
		}
	}
}
