/*
 * Holds the keys that place one ambassador component, and none of them change after construction.
 * These are its own key, the factory that builds it, the region and root region it sits in, its
 * owner and a correlation id, plus whether it was rebuilt from a saved layout. None of the values
 * are checked.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public class AmbassadorComponentDescriptor : IAmbassadorComponentDescriptor
	{
		private readonly UiKey _componentKey;
		private readonly UiKey _factoryKey;
		private readonly UiKey _ownerKey;
		private readonly UiKey _regionKey;
		private readonly UiKey _correlationId;
		private readonly UiKey _rootRegionKey;
		private readonly bool _isRestoredFromLayout;

		/// <summary>
		/// Parameters run component, factory, region, owner, correlation, root region.
		/// BaseAmbassadorComponentLayout takes region before factory, and all of these are UiKey,
		/// so swapped arguments still compile.
		/// </summary>
		public AmbassadorComponentDescriptor(UiKey componentKey, UiKey factoryKey, UiKey regionKey, UiKey ownerKey, UiKey correlationId, UiKey rootRegionKey, bool isRestoredFromLayout)
		{
			_componentKey = componentKey;
			_factoryKey = factoryKey;
			_regionKey = regionKey;
			_ownerKey = ownerKey;
			_isRestoredFromLayout = isRestoredFromLayout;
			_correlationId = correlationId;
			_rootRegionKey = rootRegionKey;
		}

		public UiKey ComponentKey
		{
			get { return _componentKey; }
		}

		public UiKey FactoryKey
		{
			get { return _factoryKey; }
		}

		public UiKey RegionKey
		{
			get { return _regionKey; }
		}

		public UiKey OwnerKey
		{
			get { return _ownerKey; }
		}

		public UiKey CorrelationId
		{
			get { return _correlationId; }
		}

		public bool IsRestoredFromLayout
		{
			get { return _isRestoredFromLayout; }
		}

		public UiKey RootRegionKey
		{ get { return _rootRegionKey; } }

		/// <summary>
		/// Owner, region, root region and the restore flag are left out of this text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Ambassador component key: {0}, Factory key: {1}, Correlation Id : {2}", ComponentKey, FactoryKey, CorrelationId);
		}
	}
}
