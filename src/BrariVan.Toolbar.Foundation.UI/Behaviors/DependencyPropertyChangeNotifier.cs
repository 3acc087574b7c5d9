/*
 * Raises ValueChanged with the source object whenever a chosen dependency property on it changes.
 * A one-way binding copies that property into a private ValueOwner, and the owner's
 * property-changed callback calls back into the notifier. By default only that binding links the
 * two; passing false also stores the notifier on the source under a newly registered, uniquely
 * named attached property.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
	public class DependencyPropertyChangeNotifier
	{
		/// <summary>
		/// The empty default handler lets RaiseValueChanged invoke the event without a null check.
		/// </summary>
		public event Action<DependencyObject> ValueChanged = f => { };

		private readonly DependencyObject _source;
		private readonly ValueOwner _valueOwner;

		public DependencyPropertyChangeNotifier(
			DependencyObject source,
			DependencyProperty property,
			bool isWeakReference = true)
		{
			Argument.RequireNotNull(source, "source");
			Argument.RequireNotNull(property, "property");

			_source = source;

			var operatorBinding = new Binding
			{
				Mode = BindingMode.OneWay,
				Source = source,
				Path = new PropertyPath(property)
			};

			_valueOwner = new ValueOwner(this);
			BindingOperations.SetBinding(_valueOwner, ValueOwner.ValueProperty, operatorBinding);

			if (isWeakReference)
			{
				return;
			}

			// Keep a root reference
			var fieldName = string.Format("AttachedChangeNotifyer{0}", Guid.NewGuid().ToString("N"));
			var attachedProperty = DependencyProperty.RegisterAttached(fieldName, typeof(DependencyPropertyChangeNotifier), typeof(DependencyObject));
			source.SetValue(attachedProperty, this);
		}

		private void RaiseValueChanged()
		{
			ValueChanged(_source);
		}

		private class ValueOwner : DependencyObject
		{
			private readonly DependencyPropertyChangeNotifier owner;

			public ValueOwner(DependencyPropertyChangeNotifier owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Setting the binding in the constructor already fires this when the starting value is
			/// not null, before any caller can subscribe, so only the empty default handler runs
			/// then.
			/// </summary>
			private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((ValueOwner)d).owner.RaiseValueChanged();
			}

			public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
				"Value",
				typeof(object),
				typeof(ValueOwner),
				new PropertyMetadata(null, ValueChanged));
		}
	}
}
