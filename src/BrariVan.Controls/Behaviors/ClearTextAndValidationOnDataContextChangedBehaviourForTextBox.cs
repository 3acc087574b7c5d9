/*
 * On each DataContext change of the TextBox, clears any validation error on its Text binding, when
 * one exists, and then sets the text to an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVan.Controls.Behaviors
{
	public class ClearTextAndValidationOnDataContextChangedBehaviourForTextBox : ClearTextAndValidationOnDataContextChangedBehaviour<TextBox>
	{
		protected override void OnContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			BindingExpression textBinding = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
			if(textBinding != null)
			{
				Validation.ClearInvalid(textBinding);
			}

			AssociatedObject.Text = string.Empty;
		}
	}
}
