/*
 * A shared activation part that does nothing. It is never active, every action returns false, and
 * handlers added to IsActiveChanged are dropped, so it never raises.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopActivationComponentPart : IActivationComponentPart
	{
		public static readonly NopActivationComponentPart Instance = new NopActivationComponentPart();

		private NopActivationComponentPart()
		{}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged { add { } remove { } }

		public bool IsActive
		{
			get
			{
				return false;
			}
		}

		public bool Activate()
		{
			return false;
		}

		public bool BringToFront()
		{
			return false;
		}

		public bool ShowInactive()
		{
			return false;
		}
	}
}
