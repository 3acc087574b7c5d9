/*
 * Splits a title such as "Report (3)" into TitlePart "Report" and IndexPart 3. A title with no
 * suffix gets index 1.
 */
using System;
using System.Text.RegularExpressions;

namespace GarlaTro.Magneto.UI.TitleRegistry
{
	#region Class: ParsedTitle

	internal class ParsedTitle
	{
		/// <summary>
		/// Title is matched lazily, so any trailing "(digits)" that follows whitespace goes to
		/// Index.
		/// </summary>
		private static readonly Regex TitleRegex = new Regex("(?<Title>.+?)(\\s+\\((?<Index>\\d+)\\))?$");

		public ParsedTitle(string rawTitle)
		{
			RawTitle = rawTitle;
			Match match = TitleRegex.Match(rawTitle);
			TitlePart = match.Groups["Title"].Value;
			if (match.Groups["Index"] != null && match.Groups["Index"].Success)
			{
				// A digit run too long for int is kept as part of the title.
				int index;
				if (!int.TryParse(match.Groups["Index"].Value, out index))
				{
					TitlePart = match.Value;
					IndexPart = 1;
					return;
				}
				// Index 0 is raised to 1, so "A (0)" ranks the same as a bare "A".
				IndexPart = Math.Max(1, index);
				return;
			}
			IndexPart = 1;
		}

		public string TitlePart { get; private set; }

		public int IndexPart { get; private set; }

		public string RawTitle { get; private set; }
	}

	#endregion
}
