using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Modularity.ComponentParts
{
	/// <summary>
	/// The availability helper API
	/// </summary>
	public static class ComponentPartsHelper
	{
		/// <summary>
		/// Combines the state of the availability and observable permission.
		/// </summary>
		/// <param name="availability">The availability.</param>
		/// <param name="observablePermission">if set to <c>true</c> [observable permission].</param>
		/// <returns>The observable bool value.</returns>
		public static IObservable<bool> Combine(IAvailability availability, IObservable<bool> observablePermission)
		{
			var observableAvailabilityChanged =
				Observable
					.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
						act => (object sender, PropertyChangedEventArgs eventArgs) => act(sender, eventArgs),
						handler => availability.PropertyChanged += handler,
						handler => availability.PropertyChanged -= handler)
					.Where(arguments => "Available".Equals(arguments.EventArgs.PropertyName) || string.Empty.Equals(arguments.EventArgs.PropertyName))
					.Select(arguments => ((IAvailability)arguments.Sender).Available)
					.Replay(1)
					.RefCount();

			// Defer reads Available when a subscriber subscribes, not when Combine is called.
			var observableInitial = Observable.Defer(() => Observable.Return(availability.Available));
			var observableAvailable = Observable.Merge(observableAvailabilityChanged, observableInitial);

			// Emits nothing until both sources have produced a value. After that, it emits true
			// only while the component is available and permission is granted.
			return Observable.CombineLatest(observableAvailable, observablePermission, (right, left) => right && left);
		}

		/// <summary>
		/// Combines the specified visibility part.
		/// </summary>
		/// <param name="visibilityPart">The availability.</param>
		/// <param name="observablePermission">if set to <c>true</c> [observable permission].</param>
		/// <returns>The observable bool value.</returns>
		public static IObservable<bool> Combine(IVisibilityComponentPart visibilityPart,
			IObservable<bool> observablePermission)
		{
			var observableVisibilityChanged =
				Observable
					.FromEventPattern<BrariVan.Common.PropertyChangedEventArgs<bool>>
					(handler => visibilityPart.IsVisibleChanged += handler,
					 handler => visibilityPart.IsVisibleChanged -= handler)
					.Select(pattern => pattern.EventArgs.NewValue)
					.Replay(1)
					.RefCount();

			// Defer reads IsVisible at subscription time, which seeds CombineLatest before any
			// change arrives.
			var observableInitial = Observable.Defer(() => Observable.Return(visibilityPart.IsVisible));
			var observableAvailable = Observable.Merge(observableVisibilityChanged, observableInitial);

			return Observable.CombineLatest(observableAvailable, observablePermission, (left, right) => left && right);
		}
	}
}
