/*
 * Builds the metadata tree for a status bar. Views are wrapped with a region style and placed in
 * one of three lists: parent, left or right. Build turns a non-empty left or right list into a
 * sub-region keyed LeftBarKey or RightBarKey with Key as its parent, and appends it after the
 * directly added views. It then returns a root region keyed Key with an empty parent key.
 */
using System.Collections.Generic;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class StatusBarRegionBuilder : IMetadataBuilder
	{
		/// <summary>
		/// Key of the root region. It is also the parent key given to the left and right
		/// sub-regions.
		/// </summary>
		public static readonly UiKey Key = UiKey.Create("[ Status bar ]");

		public static readonly UiKey LeftBarKey = UiKey.Create("[ Status bar left ]");

		public static readonly UiKey RightBarKey = UiKey.Create("[ Status bar right ]");

		public BaseMetadata Build()
		{
			// For example, one AddView and two AddViewToLeft calls give a root whose children are
			// that view and then a left region holding the two views. Build appends to
			// _parentChildren, so each further call adds the left and right regions again.
			if (_leftChildren.Count > 0)
			{
				var left = BuildRegion(_leftChildren, Key, LeftBarKey);
				_parentChildren.Add(left);
			}

			if (_rightChildren.Count > 0)
			{
				var right = BuildRegion(_rightChildren, Key, RightBarKey);
				_parentChildren.Add(right);
			}

			// When no view was added at all, the root still gets a children item, with an empty
			// list.
			return BuildRegion(_parentChildren, UiKey.Empty, Key);
		}

		public StatusBarRegionBuilder AddView<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder
		) where TController : class, IViewController
		{
			// The overloads without a style argument use RegionStyle.Default.
			return AddView(builder, RegionStyle.Default);
		}

		public StatusBarRegionBuilder AddView<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
			RegionStyle style
		) where TController : class, IViewController
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			// The view builder is built now. The metadata that gets stored is the clone returned
			// by CreateViewMetadata, which carries the style as an extra child item.
			var result = CreateViewMetadata(style, builder.Build());
			_parentChildren.Add(result);
			return this;
		}

		public StatusBarRegionBuilder AddViewToLeft<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder
		) where TController : class, IViewController
		{
			return AddViewToLeft(builder, RegionStyle.Default);
		}

		public StatusBarRegionBuilder AddViewToLeft<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
			RegionStyle style
		) where TController : class, IViewController
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			var result = CreateViewMetadata(style, builder.Build());
			_leftChildren.Add(result);
			return this;
		}

		public StatusBarRegionBuilder AddViewToRight<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder
		) where TController : class, IViewController
		{
			return AddViewToRight(builder, RegionStyle.Default);
		}

		public StatusBarRegionBuilder AddViewToRight<TContent, TController, TContext, TBuilder>
		(
			ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
			RegionStyle style
		) where TController : class, IViewController
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			var result = CreateViewMetadata(style, builder.Build());
			_rightChildren.Add(result);
			return this;
		}

		private static ComponentMetadata BuildRegion
		(
			IEnumerable<ComponentMetadata> metadataCollection,
			UiKey parentKey,
			UiKey key
		)
		{
			// A region carries only a children item, and its last key argument is UiKey.Empty.
			return new ComponentMetadata
			(
				new[] { new ChildrenMetadata(metadataCollection) },
				parentKey,
				key,
				UiKey.Empty
			);
		}

		private static ComponentMetadata CreateViewMetadata
		(
			RegionStyle style,
			ComponentMetadata componentMetadata
		)
		{
			BaseComponentItemMetadata value = new ComponentStyleMetadata<RegionStyle>(style);
			return componentMetadata.CloneWithChild(value);
		}

		private readonly List<ComponentMetadata> _parentChildren = new List<ComponentMetadata>();

		private readonly List<ComponentMetadata> _leftChildren = new List<ComponentMetadata>();

		private readonly List<ComponentMetadata> _rightChildren = new List<ComponentMetadata>();
	}
}
