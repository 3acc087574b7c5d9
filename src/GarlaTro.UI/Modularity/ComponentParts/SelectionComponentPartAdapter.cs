/*
 * Turns an activation part into a selection part. Being selected means the activation part is
 * active, Select activates it, and IsActiveChanged is re-raised as IsSelectedChanged with the same
 * arguments. The activation part can be replaced, and the subscription moves to the new part.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Threading;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class SelectionComponentPartAdapter : ISelectionComponentPart
	{
		private volatile IActivationComponentPart _activationPart;

		public SelectionComponentPartAdapter(IActivationComponentPart activationPart)
		{
			ActivationPart = activationPart;
		}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged;

		public bool IsSelected
		{
			get
			{
				return ActivationPart.IsActive;
			}
		}

		public IActivationComponentPart ActivationPart
		{
			get
			{
				return _activationPart;
			}
			set
			{
				Guard.ArgumentIsNotNull(value, "value");

				var oldValue = Interlocked.Exchange(ref _activationPart, value);
				// The new part is subscribed before the old one is unsubscribed. If the same part
				// is set again, it gains one handler and then loses one, so it stays subscribed
				// once.
				value.IsActiveChanged += PartIsActiveChanged;

				if (oldValue != null)
				{
					oldValue.IsActiveChanged -= PartIsActiveChanged;
				}
			}
		}

		public bool Select()
		{
			return ActivationPart.Activate();
		}

		private void PartIsActiveChanged(object sender, PropertyChangedEventArgs<bool> arguments)
		{
			IsSelectedChanged?.Invoke(this, arguments);
		}
	}
}
