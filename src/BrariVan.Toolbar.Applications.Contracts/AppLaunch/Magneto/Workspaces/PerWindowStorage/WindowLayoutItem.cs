/*
 * Stores one window's layout: its WindowDto plus per-area maps of app keys, inner layouts,
 * contexts, tags and default layouts. Only the app-key map raises MappingsChanged, both when the
 * map is replaced and when its contents change; StorableWindow listens to that event.
 * Serialization hooks keep the older context-id field readable and still written, and MakeCopy
 * builds a copy with fresh dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Workspaces;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public class WindowLayoutItem : IWindowLayoutItem
	{
		#region Constructors
		/// <summary>
		/// Every map starts empty, so lookups and MakeCopy have a dictionary to work on; only
		/// AreaToContextIdsMapping starts null.
		/// </summary>
		public WindowLayoutItem()
		{
			AreaToAppKeyMapping = new Dictionary<string, string>();
			AreaToInnerLayoutMapping = new Dictionary<string, string>();
			AreaToContextsMapping = new Dictionary<string, PlexusContextDto[]>();
			AreaToTagsMapping = new Dictionary<string, IImmutableSet<string>>();
			DefaultLayouts = new Dictionary<string, string>();
		}
		#endregion

		#region Crud Properties
		[JsonConverter(typeof(Serialization.WindowDtoAsStringConverter))]
		public WindowDto Dto { get; set; }

		[JsonConverter(typeof(Serialization.StringToStringMapAsStringConverter))]
		public IDictionary<string, string> AreaToAppKeyMapping
		{
			get { return areaToAppKeyMapping; }
			set
			{
				if (areaToAppKeyMapping != null)
					areaToAppKeyMapping.CollectionChanged -= this.AreaToAppKeyMappingOnCollectionChanged;
				// The value is wrapped in an ObservableDictionary so that later edits raise
				// CollectionChanged; the old wrapper's handler is removed first, so the old
				// wrapper can no longer fire this item's event.
				this.areaToAppKeyMapping = new ObservableDictionary<string, string>(value);
				areaToAppKeyMapping.CollectionChanged += this.AreaToAppKeyMappingOnCollectionChanged;
				OnMappingsChanged();
			}
		}

		void AreaToAppKeyMappingOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			OnMappingsChanged();
		}

		[JsonConverter(typeof(Serialization.InnerLayoutMapConverter))]
		public IDictionary<string, string> AreaToInnerLayoutMapping { get; set; }

		/// <summary>
		/// Kept only for the older format: OnDeserialized reads it and OnSerializing refills it.
		/// </summary>
		[Obsolete]
		[JsonConverter(typeof(Serialization.StringToImmutableStringsSetMapAsStringConverter))]
		public IDictionary<string, IImmutableSet<string>> AreaToContextIdsMapping { get; set; }

		[JsonConverter(typeof(Serialization.MapAsStringConverter<string, PlexusContextDto[]>))]
		public IDictionary<string, PlexusContextDto[]> AreaToContextsMapping { get; set; }

		[JsonConverter(typeof(Serialization.StringToImmutableStringsSetMapAsStringConverter))]
		public IDictionary<string, IImmutableSet<string>> AreaToTagsMapping { get; set; }

		public DateTime? UpdatedOn { get; set; }

		/// <summary>
		/// JsonIgnore means default layouts are neither written to JSON nor read from it.
		/// </summary>
		[JsonIgnore]
		public IDictionary<string, string> DefaultLayouts { get; set; }
		#endregion

		#region Computed Properties
		public event Action<WindowLayoutItem> MappingsChanged;

		/// <summary>
		/// For the map {a:x, b:y}, builds "&lt;a:x&gt;,&lt;b:y&gt;" by appending each pair with a
		/// comma and then trimming the last comma; an empty map gives "".
		/// </summary>
		[JsonIgnore]
		public string AreaToAppKeyMappingStr
		{
			get
			{
				if (AreaToAppKeyMapping == null)
					return "";

				var mappings = new StringBuilder();

				foreach (var item in this.AreaToAppKeyMapping)
				{
					mappings.Append("<" + item.Key + ":" + item.Value + ">,");
				}

				if (mappings.Length > 0)
					mappings.Remove(mappings.Length - 1, 1);

				return mappings.ToString();
			}
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Runs only when no contexts arrived: each old id becomes PlexusContextDto(id, false, ""),
		/// so area1 with {c1, c2} gets two context objects. Any contexts that are present take
		/// precedence over the old ids.
		/// </summary>
		[OnDeserialized]
		internal void OnDeserialized(StreamingContext context)
		{
			if (AreaToContextsMapping == null || AreaToContextsMapping.Count == 0)
			{
#pragma warning disable CS0618 // Type or member is obsolete
				if (AreaToContextIdsMapping != null && AreaToContextIdsMapping.Count > 0)
				{
					AreaToContextsMapping = AreaToContextIdsMapping
						.ToDictionary(kvp => kvp.Key, kvp => kvp.Value
							.Select(id => new PlexusContextDto(id, false, ""))
							.ToArray());
				}
#pragma warning restore CS0618 // Type or member is obsolete
			}
		}

		/// <summary>
		/// Rebuilds the obsolete map from each context's Id as a hash set, so two contexts that
		/// share an Id become one entry.
		/// </summary>
		[OnSerializing]
		internal void OnSerializing(StreamingContext context)
		{
			// Write the old format for backward compatibility
			AreaToContextIdsMapping = AreaToContextsMapping
				.ToDictionary(kvp => kvp.Key, kvp => (IImmutableSet<string>)kvp.Value
					.Select(ctx => ctx.Id)
					.ToImmutableHashSet());
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Each map becomes a new dictionary and each context is copied by its own MakeCopy, but
		/// tag sets are shared by reference. A null DefaultLayouts becomes an empty map, and
		/// AreaToContextIdsMapping is not copied.
		/// </summary>
		public WindowLayoutItem MakeCopy()
		{
			return new WindowLayoutItem
			{
				Dto = this.Dto.MakeCopy(),
				AreaToAppKeyMapping = this.AreaToAppKeyMapping.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
				AreaToInnerLayoutMapping = this.AreaToInnerLayoutMapping.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
				AreaToContextsMapping = this.AreaToContextsMapping.ToDictionary(kvp => kvp.Key, kvp => kvp.Value
					.Select(x => x.MakeCopy()).ToArray()),
				AreaToTagsMapping = this.AreaToTagsMapping.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
				DefaultLayouts = (this.DefaultLayouts ?? new Dictionary<string, string>()).ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
				UpdatedOn = this.UpdatedOn
			};
		}

		/// <summary>
		/// Returns null when the area has no app key; otherwise pairs the app key with whatever
		/// GetValueOrPredefined gives for that area from the inner-layout map.
		/// </summary>
		public AppAreaDescriptor GetAreaDescriptor(string areaId)
		{
			if (AreaToAppKeyMapping.TryGetValue(areaId, out string app))
			{
				var layout = AreaToInnerLayoutMapping.GetValueOrPredefined(areaId);
				return new AppAreaDescriptor(app, layout);
			}

			return null;
		}

		protected virtual void OnMappingsChanged()
		{
			MappingsChanged?.Invoke(this);
		}
		#endregion

		#region Instance Fields
		/// <summary>
		/// Backing store for AreaToAppKeyMapping, replaced only by its setter.
		/// </summary>
		ObservableDictionary<string, string> areaToAppKeyMapping;
		#endregion
	}
}
