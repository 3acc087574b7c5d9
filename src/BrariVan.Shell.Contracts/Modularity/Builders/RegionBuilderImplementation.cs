/*
 * Stores the child metadata and an optional style for a region. BuildMetadata adds a style item
 * only when a style was set, then adds a children item that holds the children gathered so far.
 */
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Constants;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	internal class RegionBuilderImplementation : BaseComponentBuilderImplementation
	{
		public RegionBuilderImplementation()
		{
		}

		internal void Add(ComponentMetadata item)
		{
			// Null children are rejected here, so the children list never holds null.
			Guard.ArgumentIsNotNull(item, nameof(item));
			_children.Add(item);
		}

		internal void SetStyle(RegionStyle style)
		{
			_style = style;
		}

		protected override void BuildMetadata(ICollection<BaseComponentItemMetadata> metadata)
		{
			if (_style.HasValue)
			{
				metadata.Add(new ComponentStyleMetadata<RegionStyle>(_style.Value));
			}

			// This item is added even when no child was added, which gives an empty children list.
			metadata.Add(new ChildrenMetadata(_children));
		}

		/// <summary>
		/// Null means no style was set, and then no style item is emitted.
		/// </summary>
		private RegionStyle? _style;

		private readonly List<ComponentMetadata> _children = new List<ComponentMetadata>();
	}
}
