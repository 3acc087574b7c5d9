/*
 * Generic base for Control behaviors that react to DataContextChanged: subscribes on attach,
 * unsubscribes before base detaching, and leaves the reaction to the abstract OnContextChanged.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public abstract class ClearTextAndValidationOnDataContextChangedBehaviour<T> : Behavior<T> where T:Control
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.DataContextChanged += OnContextChanged;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.DataContextChanged -= OnContextChanged;
			base.OnDetaching();
		}

		protected abstract void OnContextChanged(object sender, DependencyPropertyChangedEventArgs e);
	}
}
