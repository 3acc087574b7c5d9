/*
 * Base for title registries. It looks up titles by their lowercased form, checks whether a name is
 * valid, and builds unique numbered names. Subclasses decide whether a name already belongs to a
 * given key. The NoLock methods expect the caller to hold the subclass lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.TitleRegistry
{
	#region Class: TitleRegistry

	internal abstract class TitleRegistry
	{
		protected TitleRegistry(Dictionary<string, ParsedTitle> titlesWithNumbers)
		{
			TitlesWithNumbers = titlesWithNumbers;
		}

		internal Dictionary<string, ParsedTitle> TitlesWithNumbers { get; private set; }

		protected abstract bool IsNameTheSameAsExisting(UiKey id, string name);

		protected bool IsValidNoLock(UiKey id, string name)
		{
			// Blank or whitespace-only names are always invalid.
			if (string.IsNullOrWhiteSpace(name))
			{
				return false;
			}

			name = name.Trim();
			if (!TitlesWithNumbers.ContainsKey(name.ToLower()))
			{
				return true;
			}

			return IsNameTheSameAsExisting(id, name);
		}

		/// <summary>
		/// Worked example: the registry holds "Foo", "Foo (2)" and "Foo (4)", and a new key asks
		/// for "Foo". The sorted indexes are 1, 2 and 4. Index 1 leaves index at 1, index 2 moves
		/// it to 2, and index 4 leaves a gap of 2, so the method returns "Foo (3)".
		/// </summary>
		protected string GetUniqueNameNoLock(UiKey id, string name, ParsedTitle existingTitle)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				// Blank input is replaced by a placeholder, which is then numbered like any other
				// name.
				name = "<Empty>";
			}

			name = name.Trim();
			if (!TitlesWithNumbers.ContainsKey(name.ToLower()))
			{
				return name;
			}

			var parsedTitle = new ParsedTitle(name);
			if (IsNameTheSameAsExisting(id, name))
			{
				return name;
			}

			// If the key already holds a title with the same base, that title is kept rather than
			// renumbered.
			if (existingTitle != null
				&& string.Equals(existingTitle.TitlePart, parsedTitle.TitlePart, StringComparison.InvariantCultureIgnoreCase))
			{
				return existingTitle.RawTitle;
			}

			// If "Foo (2)" is asked for while "Foo" is free, the method returns "Foo".
			if (!TitlesWithNumbers.ContainsKey(parsedTitle.TitlePart.ToLower()))
			{
				return parsedTitle.TitlePart;
			}

			int index = 1;
			IEnumerable<ParsedTitle> sameTitles = TitlesWithNumbers.Values
				.Where(t => string.Equals(t.TitlePart, parsedTitle.TitlePart, StringComparison.InvariantCultureIgnoreCase))
				.OrderBy(t => t.IndexPart)
				.ThenBy(t => t.RawTitle);
			foreach (ParsedTitle title in sameTitles)
			{
				if (title.IndexPart > index)
				{
					if (title.IndexPart - index > 1)
					{
						return BuildTitle(parsedTitle.TitlePart, index + 1);
					}
					index = title.IndexPart;
				}

				string rawTitle = title.RawTitle;
				// If the key already owns one of the same-base titles, that title is returned
				// unchanged.
				if (IsNameTheSameAsExisting(id, rawTitle))
				{
					return rawTitle;
				}
			}

			return BuildTitle(parsedTitle.TitlePart, index + 1);
		}

		protected string BuildTitle(string namePart, int index)
		{
			// Index 1 gives the bare name, matching how ParsedTitle reads a title with no suffix.
			if (index >= 2)
			{
				return string.Format("{0} ({1})", namePart, index);
			}
			return namePart;
		}
	}

	#endregion
}
