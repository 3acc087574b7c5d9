/*
 * A shared suspending part that never reports being suspended. Handlers added to
 * IsSuspendedChanged are dropped, so it never raises.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopSuspendingComponentPart : ISuspendingComponentPart
	{
		public static readonly NopSuspendingComponentPart Instance = new NopSuspendingComponentPart();

		private NopSuspendingComponentPart()
		{}

		public event System.EventHandler<PropertyChangedEventArgs<bool>> IsSuspendedChanged { add { } remove { } }

		public bool IsSuspended
		{
			get
			{
				return false;
			}
		}
	}
}
