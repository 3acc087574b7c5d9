/*
 * Collects component metadata added by derived region builders and, on Build, wraps it in one
 * ComponentMetadata tagged with the region and component keys, whose single child entry lists the
 * collected items.
 */
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	/// <summary>
	/// Basic builder for wellknown regions.
	/// </summary>
	/// <seealso cref="GarlaTro.Contracts.Builders.IMetadataBuilder" />
	public abstract class BaseWellKnownRegionBuilder : IMetadataBuilder
	{
		private readonly UiKey _regionKey;
		private readonly UiKey _componentKey;
		/// <summary>
		/// Filled only through Add, which rejects null items and keeps the order of the calls.
		/// </summary>
		private readonly List<ComponentMetadata> _children = new List<ComponentMetadata>();

		internal BaseWellKnownRegionBuilder(UiKey regionKey, UiKey componentKey)
		{
			_regionKey = regionKey;
			_componentKey = componentKey;
		}

		///<inheritdoc/>
		public BaseMetadata Build()
		{
			return new ComponentMetadata(
				new[]
				{
					new ChildrenMetadata(_children)
				},
				_regionKey,
				_componentKey,
				UiKey.Empty);
		}

		/// <summary>
		/// Returns this so that several Add calls can be chained.
		/// </summary>
		internal BaseWellKnownRegionBuilder Add(ComponentMetadata item)
		{
			Guard.ArgumentIsNotNull(item, nameof(item));
			_children.Add(item);
			return this;
		}
	}
}
