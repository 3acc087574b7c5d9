namespace BrariVan.Toolbar.Opus.Service.Model.Converters
{
	using System.Text.RegularExpressions;

	using BrariVan.Toolbar.Opus.Service.Contracts;
	using BrariVan.Toolbar.Opus.Service.Contracts.Converters;

	/// <summary>
	/// Converter which validates value with regular expression pattern
	/// </summary>
	internal class ValidationConverter : IConverter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pattern"></param>
		public ValidationConverter(string pattern)
		{
			Pattern = pattern;
			// The regex is compiled once here, so a null or malformed pattern fails at
			// construction rather than on Convert.
			_regex = new Regex(pattern);
		}

		/// <summary>
		/// Value format validation pattern
		/// </summary>
		public string Pattern { get; private set; }

		/// <summary>
		/// Convert given value by validation with regular expression pattern
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string Convert(string value)
		{
			// An empty pattern accepts every value. A null value with a non-empty pattern makes
			// IsMatch throw ArgumentNullException, not OpusException.
			if (!string.IsNullOrEmpty(Pattern) && !_regex.IsMatch(value))
				throw new OpusException($"Value {value} is not matching pattern {Pattern}");

			// On success the value is returned unchanged, so this converter only filters.
			return value;
		}

		readonly Regex _regex;
	}
}
