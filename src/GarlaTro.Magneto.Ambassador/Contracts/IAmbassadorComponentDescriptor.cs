using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Contains desciptive information about a specific ambassador component that is to be
	/// 	opened within a particular region.
	/// </summary>
	public interface IAmbassadorComponentDescriptor
	{
		/// <summary>
		/// 	Gets the component instance ID.
		/// </summary>
		UiKey ComponentKey { get; }

		/// <summary>
		/// 	Gets the factory ID.
		/// </summary>
		UiKey FactoryKey { get; }

		/// <summary>
		/// 	Gets the parent, for the opened component.
		/// </summary>
		UiKey RegionKey { get; }

		/// <summary>
		/// 	Gets the owner of the component instance, since UI controls may be
		/// 	reparented inside different regions.
		/// </summary>
		UiKey OwnerKey { get; }

		/// <summary>
		/// 	Gets the correlation id for this opened component.
		/// </summary>
		UiKey CorrelationId { get; }

		/// <summary>
		/// 	Gets a bool value determining whether this instance was restored from layout 
		/// 	during ambassador-bootstrapping or a disk layout file.
		/// </summary>
		bool IsRestoredFromLayout { get; }

		/// <summary>
		///     Gets the root region key, which is the original parent under which all other entry point instances are launched
		///     for this ambassador.
		/// </summary>
		UiKey RootRegionKey { get; }
	}
}
