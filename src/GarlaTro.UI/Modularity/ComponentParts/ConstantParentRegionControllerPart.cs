using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity.ComponentParts
{
	/// <summary>
	/// The constant parent region controller part.
	/// </summary>
	internal sealed class ConstantParentRegionControllerPart : IParentRegionControllerPart
	{
		private readonly UiKey _regionKey;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantParentRegionControllerPart"/> class.
		/// </summary>
		/// <param name="regionKey">The region key.</param>
		public ConstantParentRegionControllerPart(UiKey regionKey)
		{
			_regionKey = regionKey;
		}

		#region IRegionComponentPart Members

		/// <summary>
		/// Occurs when RegionKey property changes
		/// </summary>
		public event System.EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged
		{
			// The region never changes, so handlers are discarded.
			add { }
			remove { }
		}

		/// <summary>
		/// Gets the key of the parent region.
		/// </summary>
		/// <value>A value of <see cref="UiKey" />.</value>
		public UiKey RegionKey
		{
			get
			{
				return _regionKey;
			}
		}

		/// <summary>
		/// Moves the component to a different parent region.
		/// </summary>
		/// <param name="newRegionkey">The region key.</param>
		/// <returns>
		/// The actual region key.
		/// </returns>
		public System.Threading.Tasks.Task<UiKey> MoveToRegion(UiKey newRegionkey)
		{
			// Every move request is ignored and completes with the fixed key. A caller can tell
			// the move did not happen by comparing the returned key with the one it asked for.
			return _regionKey.FromValue();
		}

		#endregion
	}
}
