/*
 * Keeps one title per layout key and makes sure no two layouts share a title, ignoring case. Two
 * maps are kept: LayoutTitles maps each key to its title, and the inherited TitlesWithNumbers maps
 * each lowercased title to its parsed form. Each public method takes the single lock and then
 * calls a NoLock helper, so a helper must only run while that lock is held. The name-building
 * rules come from the base class, and IsNameTheSameAsExisting lets a layout keep its own current
 * name.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.TitleRegistry
{
	#region Class: LayoutsTitleRegistry

	internal class LayoutsTitleRegistry : TitleRegistry, ILayoutsTitleRegistry
	{
		private const string DefaultLayoutName = "New Layout";

		private static readonly ILog Logger = LogManager.GetLogger<LayoutsTitleRegistry>();

		/// <summary>
		/// Guards both dictionaries, so a check and the update that follows it happen as one step.
		/// </summary>
		private readonly object _titlesAccess = new object();

		public LayoutsTitleRegistry()
			: this(new Dictionary<UiKey, string>(), new Dictionary<string, ParsedTitle>())
		{
		}

		/// <summary>
		/// The passed dictionaries are kept by reference, so CreateInstance callers share them with
		/// the registry.
		/// </summary>
		private LayoutsTitleRegistry(Dictionary<UiKey, string> layoutTitles, Dictionary<string, ParsedTitle> titlesWithNumbers)
			: base(titlesWithNumbers)
		{
			LayoutTitles = layoutTitles;
		}

		internal Dictionary<UiKey, string> LayoutTitles { get; private set; }

		internal static LayoutsTitleRegistry CreateInstance(Dictionary<UiKey, string> layoutTitles, Dictionary<string, ParsedTitle> titlesWithNumbers)
		{
			return new LayoutsTitleRegistry(layoutTitles, titlesWithNumbers);
		}

		public string GenerateNewTitle()
		{
			// A fresh key never has a title yet, so the result is "New Layout" or the first free
			// numbered form. It is not stored.
			return GetUniqueName(UiKey.Create(Guid.NewGuid()), DefaultLayoutName);
		}

		public string CoerceAndSetTitle(UiKey id, string name)
		{
			string coercedName;
			lock (_titlesAccess)
			{
				// Coercing and storing under one lock stops another caller from claiming the same
				// name in between.
				coercedName = GetUniqueNameNoLock(id, name);
				if (coercedName != name)
				{
					Logger.InfoFormat("Set coerced layout name '{0}' (original: {1}) for layout '{2}' in TitleRegistry", coercedName, name, id);
				}
				else
				{
					Logger.InfoFormat("Set new name '{0}' for layout '{1}' in TitleRegistry", name, id);
				}
				SetTitleNoLock(id, coercedName);
			}
			return coercedName;
		}

		public bool IsValid(UiKey id, string name)
		{
			lock (_titlesAccess)
			{
				return IsValidNoLock(id, name);
			}
		}

		public string GetUniqueName(UiKey id, string name)
		{
			lock (_titlesAccess)
			{
				return GetUniqueNameNoLock(id, name);
			}
		}

		public bool TrySetName(UiKey id, string name)
		{
			lock (_titlesAccess)
			{
				if (!IsValidNoLock(id, name))
				{
					Logger.InfoFormat("Cannot set new layout name '{0}' for layout '{1}' in TitleRegistry because it's invalid", name, id);
					return false;
				}

				Logger.InfoFormat("Set new name '{0}' for layout '{1}' in TitleRegistry", name, id);
				SetTitleNoLock(id, name);
			}
			return true;
		}

		public void Delete(UiKey id)
		{
			lock (_titlesAccess)
			{
				string title;
				if (LayoutTitles.TryGetValue(id, out title))
				{
					// Removed by its lowercased form, because that is how SetTitleNoLock adds it.
					TitlesWithNumbers.Remove(title.ToLower());
					LayoutTitles.Remove(id);
					return;
				}

				Logger.InfoFormat("Trying to delete from TitleRegistry unknown layout '{0}'", id);
			}
		}

		/// <summary>
		/// Lets a layout be renamed to a case variant of its own title, for example "Foo" to "foo",
		/// without that counting as a clash.
		/// </summary>
		protected override bool IsNameTheSameAsExisting(UiKey id, string name)
		{
			string existingName;
			return LayoutTitles.TryGetValue(id, out existingName)
				&& string.Equals(existingName, name, StringComparison.InvariantCultureIgnoreCase);
		}

		private void SetTitleNoLock(UiKey id, string name)
		{
			// Stored titles are trimmed, matching the trimmed form that validation checks.
			name = name.Trim();
			string previousName;
			if (LayoutTitles.TryGetValue(id, out previousName))
			{
				// Frees the layout's previous title so other layouts can use it again.
				TitlesWithNumbers.Remove(previousName.ToLower());
			}

			LayoutTitles[id] = name;
			// If the lowercased key is already present, the existing parsed entry is kept and not
			// replaced.
			if (!TitlesWithNumbers.ContainsKey(name.ToLower()))
			{
				TitlesWithNumbers.Add(name.ToLower(), new ParsedTitle(name));
			}
		}

		private string GetUniqueNameNoLock(UiKey id, string name)
		{
			ParsedTitle existingTitle = GetExistingTitle(id);
			return GetUniqueNameNoLock(id, name, existingTitle);
		}

		/// <summary>
		/// Returns null when the key has no title, which turns off the keep-current-title step in
		/// the base class.
		/// </summary>
		private ParsedTitle GetExistingTitle(UiKey id)
		{
			string existingName;
			if (LayoutTitles.TryGetValue(id, out existingName))
			{
				return new ParsedTitle(existingName);
			}
			return null;
		}
	}

	#endregion
}
