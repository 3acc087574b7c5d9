/*
 * A shared selection part that is never selected. Select returns false, and IsSelectedChanged
 * drops every handler, so it never raises.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopSelectionComponentPart : ISelectionComponentPart
	{
		public static readonly NopSelectionComponentPart Instance = new NopSelectionComponentPart();

		private NopSelectionComponentPart()
		{}

		public event System.EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged { add { } remove { } }

		public bool IsSelected
		{
			get { return false; }
		}

		public bool Select()
		{
			return false;
		}
	}
}
