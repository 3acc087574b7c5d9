/*
 * Keeps per-window layouts in a key-path store reached through the layout manager, and mirrors
 * them into an in-memory layout provider that other code reads. Initialize runs once. It picks the
 * current layout id, loads all stored layouts (creating a default one if none exist), seeds the
 * provider and then records the current layout. Each public operation writes to storage first and
 * then updates the provider, usually by reloading the layout from storage so the provider holds
 * the parsed form. When the no-layout flag is set, almost every operation returns early with the
 * empty layout, null, an empty array or nothing, and storage is not touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Autofac;

using Common.Logging;

using BrariVan.Shell.Contracts.Modularity;

using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LayoutService;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	[ManualRegistration]
	class LayoutRepository : ILayoutRepository
	{
	    /// <summary>
	    /// Holds 0 until Initialize runs and 1 afterwards; it is changed only through Interlocked
	    /// so concurrent callers see a single winner.
	    /// </summary>
	    private int _isInitialized;
		
	    /// <summary>
	    /// The path templates are filled with a layout id through string.Format, e.g. id "Roaming"
	    /// gives "PerWindow/Roaming/Layout/Saved/Name".
	    /// </summary>
	    private const string LayoutPathTemplate = "PerWindow/{0}/Layout/Saved";
		private const string LayoutNamePathTemplate = "PerWindow/{0}/Layout/Saved/Name";
		private const string LayoutOpenedOnPathTemplate = "PerWindow/{0}/Layout/Saved/OpenedOn";
		private const string FullLayoutPathTemplate = "PerWindow/{0}";

		/// <summary>
		/// Global most-recent layout id, shared across machines; per-machine history under
		/// LayoutHistoryPerMachine takes precedence over it.
		/// </summary>
		private const string CurrentLayoutPath = "CurrentLayout";
		const string PerWindowLayoutPath = "PerWindow";

		private static readonly ILog Log = LogManager.GetLogger<LayoutRepository>();

		/// <summary>
		/// Machine-name patterns; a stored layout whose name matches one and has no windows is
		/// skipped by LoadAllLayouts.
		/// </summary>
		private static readonly Regex[] CitrixMachineRegex =
			{
				new Regex(@"(NYC|LON|FRA)HOSTVDI(P|U)?\d+"),
				new Regex(@"FRAASHOSTVDI[A-Z]\d+")
			};

		// Empty layout with guaranteed non-existing Id.
		private static readonly LayoutDto EmptyLayout = new LayoutDto(
			UiKey.Create("<Empty>"),
			"Empty",
			null,
			null);

		private readonly ILayoutManager _layoutManager;

		private readonly INoLayoutFlagProvider _noLayoutFlagProvider;

		private readonly ILayoutProvider _layoutProvider;

        private readonly ISystemEnvironment _environment;

		/// <summary>
		/// Only the first three dependencies are null-checked; environment is stored as given.
		/// </summary>
		public LayoutRepository(
			ILayoutManager layoutManager,
			INoLayoutFlagProvider noLayoutFlagProvider,
			ILayoutProvider layoutProvider,
            ISystemEnvironment environment)
		{
			if (layoutManager == null)
			{
				throw new ArgumentNullException("layoutManager");
			}

			if (noLayoutFlagProvider == null)
			{
				throw new ArgumentNullException("noLayoutFlagProvider");
			}

			if (layoutProvider == null)
			{
				throw new ArgumentNullException("layoutProvider");
			}

			_layoutManager = layoutManager;
			_noLayoutFlagProvider = noLayoutFlagProvider;
			_layoutProvider = layoutProvider;
		    _environment = environment;
		}

		public async Task Initialize()
		{
		    // Exchange returns the previous value, so only the first caller sees 0 and proceeds.
		    // The flag is set before any work, so a failed initialization is not retried by a
		    // later call.
		    if (Interlocked.Exchange(ref _isInitialized, 1) == 1)
		    {
		        Log.Info("Already initialized - skipping redundant initialization");
		        return;
		    }
            
            Log.Info("Initializing LayoutRepository");

		    UiKey currentLayoutId = await GetCurrentLayoutId();

			LayoutDto[] layouts = await LoadAllLayouts();

			// An empty array means storage held no usable layouts, not a load failure; a failure
			// yields the single EmptyLayout instead. In no-layout mode this branch is not reached
			// either, because LoadAllLayouts returns one layout then.
			if (layouts.Length == 0)
			{
			    Log.Info("No layouts found for current user, creating default layout");
			    // Hardcoded Id "Roaming"
			    currentLayoutId = UiKey.Create("Roaming");

				// Creating a layout only writes its name through RenameLayout, so the default
				// layout exists in storage as PerWindow/Roaming/Layout/Saved/Name = "My Layout".
				LayoutDto defaultLayout = await CreateLayout(
					currentLayoutId,
					"My Layout");

				layouts = new[] {defaultLayout};
			}

		    // Falls back to the first loaded layout when the stored id is empty or stale, e.g.
		    // stored "A" with layouts ["B", "C"] makes "B" current.
		    if (currentLayoutId == UiKey.Empty || !layouts.Any(l => l.Id == currentLayoutId))
		    {
		        currentLayoutId = layouts[0].Id;
		    }

			// The provider must be seeded before SetCurrentLayout, which calls
			// _layoutProvider.SetCurrentLayout on it.
			_layoutProvider.Initialize(layouts, currentLayoutId);

			await SetCurrentLayout(currentLayoutId);
            Log.Info("Initializing LayoutRepository - completed");
		}

		public async Task<LayoutDto[]> LoadAllLayouts()
		{
		    if (_noLayoutFlagProvider.NoLayout)
		    {
		        return new[] {EmptyLayout};
		    }

		    try
			{
				List<LayoutDto> layouts = new List<LayoutDto>();

				JObject root = await _layoutManager.GetValueAsync<JObject>(PerWindowLayoutPath, null);

                // A missing PerWindow node gives an empty array, so the method returns no layouts
                // rather than EmptyLayout.
                JProperty[] allLayouts = (root?.Children<JProperty>().ToArray()) ?? new JProperty[0];
				foreach (JProperty jProperty in allLayouts
                    .Where(jProperty => !IsEmptyCitrixMachine(jProperty)))
				{
					// Each entry is parsed on its own: a malformed entry is logged and dropped
					// without losing the others, and a null parse result is skipped.
					try
					{
						LayoutDto layout = await ParseLayout(jProperty);
						if (layout != null)
						{
							layouts.Add(layout);
						}
					}
					catch (Exception exception)
					{
						Log.Warn($"Failed to parse a layout:\r\n{jProperty}", exception);
					}
				}

				return layouts.ToArray();
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to load saved layouts", exception);
			}

			return new[] {EmptyLayout};
		}

		/// <summary>
		/// Each parse looks the current id up again, so the DTO's third argument is true only for
		/// the entry whose property name equals the current id's string form.
		/// </summary>
		private async Task<LayoutDto> ParseLayout(JProperty jProperty)
		{
			UiKey layoutId = await this.GetCurrentLayoutId();
			return LayoutJsonParser.ParseLayout(
				UiKey.Create(jProperty.Name),
				jProperty.Value,
				jProperty.Name == layoutId.ToString());
		}

		private bool IsEmptyCitrixMachine(JProperty layout)
		{
			string machineName = layout.Name;
			return IsCitrixMachine(machineName) && IsEmptyLayout(layout);
		}

		private bool IsCitrixMachine(string machineName)
		{
			return CitrixMachineRegex.Any(r => r.IsMatch(machineName));
		}

		/// <summary>
		/// A layout counts as empty when it has no "Windows" token or that token has no children.
		/// </summary>
		private static bool IsEmptyLayout(JProperty jProperty)
		{
			var windows = jProperty.Value["Windows"];
			return (windows == null) || !windows.Children().Any();
		}

		public async Task<UiKey> GetCurrentLayoutId()
		{
            if (_noLayoutFlagProvider.NoLayout)
            {
                return EmptyLayout.Id;
            }

            Log.Info("Getting Current layout for current machine " + _environment.MachineName);

            // Per-machine history wins when present. For example, history {A: 10:00, B: 11:00}
            // returns "B" whatever the global CurrentLayout holds.
            var currentId = await GetCurrentLayoutIdForCurrentMachine();
            if (!string.IsNullOrEmpty(currentId))
            {
                Log.Info($"Found layout history for current machine, using most recent local layout '{currentId}'.");
            }
            else
            {
                currentId = await _layoutManager.GetValueAsync(CurrentLayoutPath, default(string));
                Log.Info($"No layout history for current machine, using  most recent global layout '{currentId}'.");
            }

            // A missing value in both places yields UiKey.Empty, which Initialize replaces with a
            // loaded layout's id.
            return string.IsNullOrEmpty(currentId)
				? UiKey.Empty
				: UiKey.Create(currentId);
		}

        private async Task<string> GetCurrentLayoutIdForCurrentMachine()
        {
            var layoutHistory = await GetLayoutUsageHistory();

            // Picks the key with the latest timestamp; an empty history gives null so the caller
            // falls back to the global value.
            return layoutHistory.Any()
                ? layoutHistory.OrderByDescending(kvp => kvp.Value).First().Key
                : null;
        }

		public async Task SetCurrentLayout(UiKey id)
		{
		    if (_noLayoutFlagProvider.NoLayout)
		    {
		        return;
		    }

			Log.Info($"Setting Current layout '{id}'");
		    // Order: the global value, then the in-memory provider, then history and OpenedOn.
		    // SetCurrentLayoutOpenedOn reads the current id back, which the per-machine history
		    // decides, so the history names this layout first.
		    await _layoutManager.WriteValueAsync<string>(CurrentLayoutPath, id.ToString());
            _layoutProvider.SetCurrentLayout(id);
            await this.UpdateLayoutHistory(id);
            await this.SetCurrentLayoutOpenedOn();
		}

		/// <summary>
		/// Returns whatever RenameLayout returns, so it is null when the name write fails as well
		/// as in no-layout mode.
		/// </summary>
		public async Task<LayoutDto> CreateLayout(UiKey id, string name)
		{
		    if (_noLayoutFlagProvider.NoLayout)
		    {
		        Log.Info($"Attempted to create new layout with name '{name}' and id '{id}, but layouts " +
                    "functionality is disabled by startup parameter'");
		        return null;
		    }

            Log.Info($"Creating layout with name '{name}' and id '{id}'");
		    return await this.RenameLayout(id, name);
		}

		public async Task<LayoutDto> SaveLayout(LayoutDto layoutDto)
		{
            if (_noLayoutFlagProvider.NoLayout)
            {
                Log.Info($"Attempted to save layout with name '{layoutDto.Name}' and id '{layoutDto.Id}, but layouts " +
                    "functionality is disabled by startup parameter'");
                return null;
            }

            Log.Info($"Saving layout with name '{layoutDto.Name}' and id '{layoutDto.Id}'. It has " +
                $"{layoutDto.Windows.Count} views, {layoutDto.WindowKeys.Count} open.");

			// This anonymous object is serialized over PerWindow/{id} with Layout.Saved holding
			// Name, OpenedOn, UpdatedOn and WindowIds, and Windows keyed by WindowId. ToDictionary
			// throws on a duplicate WindowId, and nothing here catches it, so the exception
			// reaches the caller before anything is written.
			var value = new
			{
				Layout = new
				{
					Saved = new
					{
						layoutDto.Name,
						layoutDto.OpenedOn,
						layoutDto.UpdatedOn,
						WindowIds = layoutDto.WindowKeys.Select(key => key.ToString())
					}
				},
				Windows = layoutDto.Windows.ToDictionary(window => window.WindowId, window => new { window.Saved, window.Running })
			};

			string layoutPath = string.Format(FullLayoutPathTemplate, layoutDto.Id);
            await _layoutManager.WriteValueAsync(layoutPath, value);

			// Reloading from storage gives the provider the parsed DTO rather than the caller's
			// instance.
			LayoutDto layout = await LoadLayout(layoutDto.Id);
			_layoutProvider.AddOrUpdateLayout(layout);

			return layout;
		}

		public async Task<LayoutDto> CopyLayout(UiKey sourceLayoutId, UiKey targetLayoutId, string newLayoutName)
		{
			try
			{
				if (_noLayoutFlagProvider.NoLayout)
				{
					return null;
				}

				Log.Info($"Copying layout '{sourceLayoutId}' to the new layout '{targetLayoutId}' with the new name '{newLayoutName}'");

				string layoutPath = string.Format(FullLayoutPathTemplate, sourceLayoutId);
				// The whole layout subtree is read. If the source is absent, SaveNewLayout fails
				// on the null object, and the catch below logs it and returns null.
				JObject source = await _layoutManager.GetValueAsync(layoutPath, default(JObject));
				return await this.SaveNewLayout(source, targetLayoutId, newLayoutName);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to copy layout", exception);
				return null;
			}
		}

		public async Task<LayoutDto> RestoreLayoutFromArchiveAsCopy(LayoutArchiveVersionDto archivedVersion, UiKey newLayoutId, string newLayoutName)
		{
			try
			{
				if (_noLayoutFlagProvider.NoLayout)
				{
					return null;
				}

				Log.Info($"Restoring layout from archive (suffix '{archivedVersion.Suffix}') into new layout '{newLayoutId}' with name '{newLayoutName}'");

				// Malformed archive JSON throws here and ends in the catch, which returns null
				// without writing anything.
				JObject source = JObject.Parse(archivedVersion.RawLayoutData);
				return await this.SaveNewLayout(source, newLayoutId, newLayoutName);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to restore layout from archive", exception);
				return null;
			}
		}

		public async Task<LayoutDto> RestoreLayoutFromArchiveInPlace(LayoutArchiveVersionDto archivedVersion, UiKey layoutId)
		{
			try
			{
				if (_noLayoutFlagProvider.NoLayout)
				{
					return null;
				}

				// The name is read before DeleteLayout, because the delete also removes the layout
				// from the provider; an unknown id gives a null name.
				string currentName = _layoutProvider.GetLayout(layoutId)?.Name;
				Log.Info($"Restoring layout '{layoutId}' in place from archive (suffix '{archivedVersion.Suffix}'), keeping name '{currentName}'");

				JObject layoutData = JObject.Parse(archivedVersion.RawLayoutData);
				// Removes the existing stored entry and provider entry before the archived data is
				// written back under the same id.
				await this.DeleteLayout(layoutId);

				return await this.SaveNewLayout(layoutData, layoutId, currentName);
			}
			catch (Exception exception)
			{
				Log.Warn($"Unable to restore layout '{layoutId}' from archive in place (suffix '{archivedVersion.Suffix}')", exception);
				return null;
			}
		}

		/// <summary>
		/// Passes straight to the layout manager, with no no-layout check.
		/// </summary>
		public Task ArchiveCurrentStateAsync(string suffix)
		{
			return _layoutManager.ArchiveCurrentStateAsync(suffix);
		}

		public async Task<LayoutDto> RenameLayout(UiKey id, string name)
		{
			if (_noLayoutFlagProvider.NoLayout)
			{
				return null;
			}

			Log.Info($"Updating layout name for layout '{id}' to new value: '{name}'");
			try
			{
				// Only the Name leaf is written, so the rest of the stored layout is left as it
				// is, and the return value comes from the provider rather than from storage.
				string layoutNamePath = string.Format(LayoutNamePathTemplate, id);
			    await _layoutManager.WriteValueAsync<string>(layoutNamePath, name);
				_layoutProvider.RenameLayout(id, name);

				return _layoutProvider.GetLayout(id);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to set layout name", exception);
				return null;
			}
		}

		public async Task DeleteLayout(UiKey id)
		{
			if (_noLayoutFlagProvider.NoLayout)
			{
				return;
			}

			Log.Info($"Completely removing layout '{id}'");
			try
			{
				// Writing null over PerWindow/{id} is how the whole layout subtree is removed; the
				// provider is updated only if that write succeeds.
				await _layoutManager.WriteValueAsync<object>(string.Format(FullLayoutPathTemplate, id), null);
				_layoutProvider.DeleteLayout(id);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to remove layout", exception);
			}
		}

		public async Task<LayoutDto> LoadCurrentLayout()
		{
			UiKey currentLayoutId = await GetCurrentLayoutId();
			return await LoadLayout(currentLayoutId);
		}

		public async Task<LayoutDto> LoadLayout(UiKey layoutId)
		{
            if (_noLayoutFlagProvider.NoLayout)
            {
                // A fresh DTO is built each call, so callers never get the shared EmptyLayout
                // instance.
                return new LayoutDto(EmptyLayout.Id, EmptyLayout.Name, null, null);
            }

			Log.Info("Loading saved layout");
			try
			{
				JObject root = await _layoutManager.GetValueAsync(PerWindowLayoutPath, default(JObject));
				JProperty layout = root?.Children<JProperty>().FirstOrDefault(jp => jp.Name == layoutId.ToString());
				// A missing layout and a load failure both return a placeholder named after its id
				// with null contents, so callers always get a non-null DTO.
				if (layout == null)
				{
					Log.Warn($"Unable to load saved layout {layoutId} - no such layout");
					return new LayoutDto(layoutId, layoutId.ToString(), null, null);
				}

				return await ParseLayout(layout);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to load saved layout", exception);
				return new LayoutDto(layoutId, layoutId.ToString(), null, null);
			}
		}

		public async Task<string[]> GetSavedLayoutWindowsIds(UiKey layoutId)
		{
			if (_noLayoutFlagProvider.NoLayout)
			{
				return new string[0];
			}

			Log.Info($"Getting saved layout windows for layout '{layoutId}'");
			try
			{
				string layoutPath = string.Format(LayoutPathTemplate, layoutId);
				// A new LayoutItem is the default when the path is absent, so the result comes
				// from that default's WindowIds.
				LayoutItem result = await _layoutManager.GetValueAsync(layoutPath, new LayoutItem());
				return result.WindowIds;
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to load saved layout layout windows", exception);
				return new string[0];
			}
		}

		public async Task UpdateSavedLayout(UiKey[] windowIds)
		{
		    // In no-layout mode this returns EmptyLayout.Id without touching storage, so calling
		    // it before the flag check causes no writes.
		    UiKey currentLayoutId = await this.GetCurrentLayoutId();

		    if (_noLayoutFlagProvider.NoLayout)
			{
				return;
			}

			Log.Info($"Saving layout '{currentLayoutId}' ({windowIds.Length} windows)");

			// Writes only WindowIds and a UTC UpdatedOn under Layout/Saved, leaving Name, OpenedOn
			// and the Windows section as they are.
			var value = new
			{
				WindowIds = windowIds.Select(wid => wid.ToString()).ToArray(),
				UpdatedOn = DateTime.UtcNow
			};

			try
			{
				Log.Info("Saving layout to per-machine profile");
				string layoutPath = string.Format(LayoutPathTemplate, currentLayoutId);
				await _layoutManager.WriteValueAsync(layoutPath, value);

				// post notification
				LayoutDto layout = await LoadLayout(currentLayoutId);
				_layoutProvider.AddOrUpdateLayout(layout);
			}

			catch (Exception exception)
			{
				Log.Warn("Unable to save layout", exception);
			}
		}

	    public async Task SetCurrentLayoutOpenedOn()
	    {
	        if (_noLayoutFlagProvider.NoLayout)
	        {
	            return;
	        }

	        try
	        {
	            // The id comes from GetCurrentLayoutId, which prefers per-machine history;
	            // SetCurrentLayout relies on that by updating history first.
	            var layoutId = await GetCurrentLayoutId();
	            string layoutOpenedOnPath = string.Format(LayoutOpenedOnPathTemplate, layoutId);
	            // Stores local time, unlike the UTC values written for UpdatedOn and for the
	            // history.
	            await _layoutManager.WriteValueAsync(layoutOpenedOnPath, DateTime.Now);
	        }
	        catch (Exception exception)
	        {
	            Log.Warn($"Unable to save OpenedOn for current layout", exception);
	        }
	    }

	    public async Task<Dictionary<string, DateTime>> GetLayoutUsageHistory()
	    {
	        var machineName = _environment.MachineName;
            // Keys are layout ids and values are last-used times; a machine with no entry gets an
            // empty dictionary.
            var perMachineLayoutHistory = await _layoutManager.GetValueAsync("LayoutHistoryPerMachine/" + machineName, new Dictionary<string, DateTime>());
            return perMachineLayoutHistory;
	    }

        private async Task UpdateLayoutHistory(UiKey layoutId)
        {
            // Local layout used for current machine
            var currentMachineName = _environment.MachineName;
            // Writes a single key under the machine's history, so other layouts' timestamps are
            // kept and this one becomes the latest.
            await _layoutManager.WriteValueAsync($"LayoutHistoryPerMachine/{currentMachineName}/{layoutId}", DateTime.UtcNow);
        }

	    /// <summary>
	    /// Takes ownership of layoutData and changes it in place: it adds the Layout and Saved
	    /// sections when they are missing or not objects, and overwrites the name.
	    /// </summary>
	    private async Task<LayoutDto> SaveNewLayout(JObject layoutData, UiKey layoutId, string layoutName)
	    {
	        JObject layoutSection = layoutData["Layout"] as JObject;
	        if (layoutSection == null)
	        {
	            layoutSection = new JObject();
	            layoutData["Layout"] = layoutSection;
	        }

	        JObject savedSection = layoutSection["Saved"] as JObject;
	        if (savedSection == null)
	        {
	            savedSection = new JObject();
	            layoutSection["Saved"] = savedSection;
	        }

	        savedSection["Name"] = layoutName;

	        string layoutPath = string.Format(FullLayoutPathTemplate, layoutId);
	        // The stored data already carries the new name; the RenameLayout call that follows
	        // also updates the provider's name, before the reload replaces the provider entry.
	        await _layoutManager.WriteValueAsync(layoutPath, layoutData);
	        await this.RenameLayout(layoutId, layoutName);

	        LayoutDto layoutDto = await LoadLayout(layoutId);
	        _layoutProvider.AddOrUpdateLayout(layoutDto);

	        return layoutDto;
	    }
	}
}
