using System.ComponentModel;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.ComponentParts
{
	/// <summary>
	/// The availability object
	/// </summary>
	public sealed class Availability : BrariVan.Common.IAvailability, INotifyPropertyChanged
	{
		/// <summary>
		/// Built once and reused for every change notification. It names the Available property.
		/// </summary>
		private static readonly PropertyChangedEventArgs Arguments = RaiseEventExtensions.GetPropertyChangedEventArgs<Availability, bool>(x => x.Available);

		private BooleanState _state;

		/// <summary>
		/// Initializes a new instance of the <see cref="Availability" /> class.
		/// </summary>
		public Availability()
		{
			// A new instance starts out available.
			_state = new BooleanState(true);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Availability" /> class.
		/// </summary>
		/// <param name="available">if set to <c>true</c> the component is available.</param>
		public Availability(bool available)
		{
			_state = new BooleanState(available);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is available.
		/// </summary>
		/// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
		public bool Available
		{
			get
			{
				return _state.Value;
			}
			set
			{
				// Raises PropertyChanged only when TrySetValue reports a change, so assigning the
				// current value stays silent.
				if (_state.TrySetValue(value))
				{
					RaiseEventExtensions.RaiseEvent(this, PropertyChanged, Arguments);
				}
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
