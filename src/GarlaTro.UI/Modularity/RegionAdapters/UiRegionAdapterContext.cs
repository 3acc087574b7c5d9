using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;


namespace GarlaTro.UI.Modularity.RegionAdapters
{
	/// <summary>
	/// Context passed to the <see cref="UiRegionAdapter"/> when add/removing objects within a [Sub]Region.
	/// </summary>
	public sealed class UiRegionAdapterContext : IUiRegionAdapterContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UiRegionAdapterContext"/> class.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		public UiRegionAdapterContext( ComponentMetadata metadata )
			: this( UiKey.Create(), metadata )
		{}


		/// <summary>
		/// Initializes a new instance of the <see cref="UiRegionAdapterContext"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public UiRegionAdapterContext( ComponentContext context )
			: this( context.CorrelationId, context.Metadata )
		{
			// Only the ComponentContext overload copies this flag; the other constructors leave it
			// false.
			IsRestoredFromLayout = context.IsRestoredFromLayout;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="UiRegionAdapterContext"/> class.
		/// </summary>
		/// <param name="correlationId">The correlation id.</param>
		/// <param name="metadata">The metadata.</param>
		public UiRegionAdapterContext( UiKey correlationId, ComponentMetadata metadata )
		{
			// correlationId is a value passed through unchecked, so an empty key is accepted here.
			Guard.ArgumentIsNotNull( metadata, nameof( metadata ) );

			CorrelationId = correlationId;
			Metadata = metadata;
		}


		/// <summary>
		/// Gets the correlation id.
		/// </summary>
		/// <value>The correlation id.</value>
		public UiKey CorrelationId		{ get; private set; }

		/// <summary>
		/// Gets the metadata.
		/// </summary>
		/// <value>The metadata.</value>
		public ComponentMetadata Metadata		{ get; private set; }


		/// <summary>
		/// Is the component being restored from a layout.
		/// </summary>
		public bool IsRestoredFromLayout { get; private set; }
	}
}
