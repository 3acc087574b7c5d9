/*
 * Parses and formats amounts written with magnitude suffixes read from resources (billion,
 * million, kilo, unit). A shared suffix-to-multiplier table feeds both parsing and short
 * formatting. Parsing uses a regex built per decimal separator and cached; changing suffixes
 * clears that cache so the next parse rebuilds it. ToLongString rounds and formats with a cached
 * format string. ToRoundedShortString tries each allowed suffix and keeps the shortest text.
 * CompositeAmount pairs a nullable value with the text it came from.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BrariVan.Common;
using BrariVan.Controls.Properties;

namespace BrariVan.Controls.AmountBox
{
	public static class AmountUtilities
	{
		private const string MinusRegexGroupName = "Minus";
		private const decimal MaxAcceptableForDouble = 79228162514264333195497438207M;
		/// <summary>
		/// IsValid uses this negated bound as the lower limit only when negative values are
		/// allowed.
		/// </summary>
		private const decimal MinAcceptableForDouble = -MaxAcceptableForDouble;
		private static readonly ConcurrentDictionary<string, Regex> Regexs = new ConcurrentDictionary<string, Regex>();
		private static readonly ConcurrentDictionary<string, decimal> Muls = new ConcurrentDictionary<string, decimal>();
		/// <summary>
		/// Format suffixes are cached by decimal count alone; the decimalFormat prefix is prepended
		/// on every call.
		/// </summary>
		private static readonly Dictionary<int, string> LongStringFormats = new Dictionary<int, string>();

		static AmountUtilities()
		{
			// The default suffixes are seeded before any member runs, so the table is never empty
			// on first use.
			ResetSuffixesToDefault();
		}

		/// <summary>
		///     Test whether the amount string is valid and contains a number and range valid suffix.
		/// </summary>
		public static bool IsValid(String amountString, IEnumerable<string> ignoredSuffixes = null, bool supportNegativeValues = false)
		{
			decimal _;
			String __;
			bool isParsed = TryParseDecimal(amountString, out _, out __, ignoredSuffixes, supportNegativeValues);
			// Without negative support the minimum is 0.005, so "0" parses but is reported
			// invalid. On a failed parse the value is 0, but isParsed is already false.
			bool isRangeValid = (supportNegativeValues ? _ >= MinAcceptableForDouble : _ >= 0.005M) && MaxAcceptableForDouble >= _;
			return isParsed && isRangeValid;
		}

		/// <summary>
		///     Register suffixes to be recognized by this object.
		/// </summary>
		public static void AddSuffixes(params KeyValuePair<string, decimal>[] suffixes)
		{
			foreach (KeyValuePair<string, decimal> kvp in suffixes)
			{
				// Re-adding a suffix with the same multiplier is a no-op. A different multiplier
				// throws ArgumentException, and pairs earlier in the array stay registered.
				Muls.AddOrUpdate(kvp.Key,
				                 kvp.Value,
				                 (key, existingValue) =>
				                 {
					                 if (existingValue != kvp.Value)
					                 {
						                 throw new ArgumentException("Suffix {0} is already associated with value {1}".FormatWithArguments(key, existingValue));
					                 }
					                 return existingValue;
				                 }
					);
			}
			// Clearing the cache forces the next GetRegex to build a pattern that includes the new
			// suffixes.
			Regexs.Clear();
		}

		/// <summary>
		///     Reset suffixes to what they are by default.
		/// </summary>
		public static void ResetSuffixesToDefault()
		{
			// The lock serialises clear-and-reseed only against other callers that lock on the
			// same table.
			lock (Muls)
			{
				// Clearing first removes any suffixes added through AddSuffixes.
				Muls.Clear();
				AddSuffixes(new KeyValuePair<string, decimal>(Resources.AmountBillionSuffix, 1000000000),
				            new KeyValuePair<string, decimal>(Resources.AmountMillionSuffix, 1000000),
				            new KeyValuePair<string, decimal>(Resources.AmountKiloSuffix, 1000),
				            new KeyValuePair<string, decimal>(Resources.AmountUnitSuffix, 1));
			}
		}

		/// <summary>
		///     Convert amount result to long string form with as much digits after decimal fraction point as amountDecimals and
		///     default format provider.
		///     <example>
		///         0.012 -> 0.01
		///     </example>
		/// </summary>
		public static string ToLongString(decimal decimalValue, int amountDecimals, MidpointRounding rounding, string decimalFormat = "#,0")
		{
			// For example, 0.012 with 2 decimals rounds to 0.01 and formats with "#,0.##" as
			// "0.01". Because '#' digits are optional, 1.50 prints as "1.5".
			return Math.Round(decimalValue, amountDecimals, rounding).ToString(GetLongStringFormats(amountDecimals, decimalFormat));
		}

		/// <summary>
		///     Convert amount result to shorter string form with as much digits after decimal fraction point as amountDecimals and
		///     default format provider.
		///     It modifies a value to use a suffix that it was parsed with, but should not be treated as value
		///     changing as suffix may have different consequences downward the execution plan.
		///     When such function is used it may expose itself to unexpected changes of value, so it should be
		///     used with caution.
		///     1200.12 -> 1.20 "K" suffixed.
		/// </summary>
		public static string ToRoundedShortString(decimal decimalValue,
		                                          int amountDecimals,
		                                          MidpointRounding rounding,
		                                          string decimalFormat = "#,0",
		                                          IEnumerable<string> ignoredSuffixes = null)
		{
			// Each allowed suffix is kept if the value exceeds the billion multiplier, or if value
			// / (multiplier / 1000), rounded, is at least 1000 (the scaled value is at least 1).
			// Candidates are ordered by length without separators. For 1200.12 with 2 decimals,
			// "K" yields "1.2K" and unit yields "1,200.12", while million is dropped, so "1.2K"
			// wins.
			var items = (from mul in GetMuls(ignoredSuffixes)
			             let sign = Math.Sign(decimalValue)
			             let absoluteValue = Math.Abs(decimalValue)
			             let normalizedValue = Math.Abs(decimalValue/mul.Value)
			             where absoluteValue > Muls[Resources.AmountBillionSuffix]
			                   || Math.Round(absoluteValue/(mul.Value/1000.0M), amountDecimals, MidpointRounding.AwayFromZero) >= 1000
			             let mulStr = mul.Key != Resources.AmountUnitSuffix ? mul.Key : string.Empty
			             let roundStr = NormalizedAmountString(ToLongString(sign*normalizedValue, amountDecimals, rounding, decimalFormat) + mulStr)
			             let roundStrLength = roundStr.Length
			             orderby roundStrLength
			             select ToLongString(sign*normalizedValue, amountDecimals, rounding, decimalFormat) + mulStr).ToArray();
			// No candidate survives for small values, or when every suffix is ignored. For
			// example, 0.5 fails even the unit test (500 < 1000) and falls back to "0.5".
			if (items.Length == 0)
			{
				return ToLongString(decimalValue, amountDecimals, rounding, decimalFormat);
			}
			return items.First();
		}

		/// <summary>
		///     Parse input amount text with the use of default cultural format for numbers.
		///     First parses as many digits as possible and then looks for suffix. If any items are left unparsed
		///     then Fail.
		/// </summary>
		public static bool TryParseDecimal(string amountString, out decimal decimalValue, out string appliedSuffix, IEnumerable<string> ignoredSuffixes = null, bool supportNegativeValues = false)
		{
			if (string.IsNullOrEmpty(amountString))
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}
			// Spaces and group separators are removed before matching, so "1 200k" and "1,200k"
			// both reach the regex as "1200k" in a comma-grouping culture.
			var normalized = NormalizedAmountString(amountString);
			var match = GetRegex().Match(normalized);
			if (!match.Success)
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}
			// The Minus group captures either "-" or nothing; an empty capture means the value is
			// positive.
			var plus = string.IsNullOrEmpty(match.Groups[MinusRegexGroupName].Value);
			if (!supportNegativeValues && !plus)
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}

			// Only one alternation branch can match, so at most one named group succeeds. If that
			// group's suffix is ignored, it is filtered out here and parsing fails even though the
			// regex matched.
			var suffixGroups = from mul in GetMuls(ignoredSuffixes)
			                   select new
			                   {
				                   mul,
				                   grp = match.Groups[mul.Key]
			                   };

			var targetParsedSuffixGroup = from suffixGroup in suffixGroups
			                              where suffixGroup.grp.Success
			                              select new Tuple<string, decimal, string>(suffixGroup.grp.Value, suffixGroup.mul.Value, suffixGroup.mul.Key);

			var groupValue = targetParsedSuffixGroup.SingleOrDefault();
			if (null == groupValue)
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}

			decimal parsedValue;
			if (!decimal.TryParse(groupValue.Item1, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out parsedValue))
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}
			// Rejects numbers whose product with the multiplier would exceed decimal.MaxValue,
			// before the multiplication below can overflow.
			if (parsedValue > Math.Round(decimal.MaxValue/groupValue.Item2, 28, MidpointRounding.AwayFromZero))
			{
				appliedSuffix = null;
				return Fail(out decimalValue);
			}
			var sign = plus ? 1 : -1;
			// A plain number reports null as its suffix rather than the unit suffix.
			appliedSuffix = groupValue.Item3 != Resources.AmountUnitSuffix ? groupValue.Item3 : null;
			decimalValue = sign*parsedValue*groupValue.Item2;
			return true;
		}

		internal static decimal Truncate(decimal value, int decimals)
		{
			// The value is moved half a unit of the next digit toward zero and then rounded away
			// from zero, which truncates. For 1.239 with 2 decimals, 1.239 - 0.005 = 1.234 gives
			// 1.23; -1.239 gives -1.23. An exact 1.23 becomes 1.225 and rounds back to 1.23.
			var _5 = 5*Math.Pow(0.1, decimals + 1);
			var _5dec = value == decimal.Zero ? decimal.Zero : new decimal(value > decimal.Zero ? -_5 : _5);
			return decimal.Round(value + _5dec, decimals, MidpointRounding.AwayFromZero);
		}

		private static Regex BuildRegexForSuffixes(string numberDecimalSeparator)
		{
			var suffPattern = new StringBuilder();
			// The pattern allows optional whitespace and a captured optional minus, then an
			// alternation of digits followed by each non-unit suffix, plus a bare-digits branch
			// for the unit, anchored at the end.
			suffPattern.AppendFormat(@"^\s*(?<{0}>-?)\s*", MinusRegexGroupName);
			suffPattern.Append(@"(");
			// Each suffix string serves both as a group name and as the literal text after the
			// digits; the digit class also admits commas and the escaped decimal separator.
			var parsedSuffixes = from suffix in Muls.Keys.Except(new[] {Resources.AmountUnitSuffix})
			                     select string.Format(@"(?<{0}>[0-9,\{1}]+)\s*{2}", suffix, numberDecimalSeparator, suffix);

			var pluses = parsedSuffixes
				.Concat(new[] {string.Format(@"(?<{0}>[0-9,\{1}]+)\s*{2}", Resources.AmountUnitSuffix, numberDecimalSeparator, string.Empty)})
				;

			suffPattern.Append(string.Join(@"|", pluses));
			suffPattern.Append(@")$");
			// IgnoreCase lets "5k" and "5K" select the same suffix group.
			const RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant;
			var regex = new Regex(suffPattern.ToString(), opts);
			return regex;
		}

		private static string NormalizedAmountString(string amountString)
		{
			Guard.ArgumentIsNotNull(amountString, "amountString");
			return amountString.Replace(" ", string.Empty)
			                   .Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, string.Empty);
		}

		private static bool Fail(out decimal decimalValue)
		{
			decimalValue = default(decimal);
			return false;
		}

		private static Regex GetRegex()
		{
			var key = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			// Keying by the current decimal separator gives each separator its own regex when the
			// culture changes.
			return Regexs.GetOrAdd(key, BuildRegexForSuffixes(key));
		}

		private static string GetLongStringFormats(int amountDecimals, string decimalFormat)
		{
			lock (LongStringFormats)
			{
				string formatSuffix;
				if (!LongStringFormats.TryGetValue(amountDecimals, out formatSuffix))
				{
					// With 0 decimals formatSuffix stays null, so the format is just
					// decimalFormat, for example "#,0".
					if (amountDecimals > 0)
					{
						formatSuffix = "." + new string('#', amountDecimals);
					}
					LongStringFormats[amountDecimals] = formatSuffix;
				}
				return decimalFormat + formatSuffix;
			}
		}

		private static IEnumerable<KeyValuePair<string, decimal>> GetMuls(IEnumerable<string> ignoredSuffixes = null)
		{
			return from i in Muls
			       where null == ignoredSuffixes || !ignoredSuffixes.Contains(i.Key, StringComparer.InvariantCultureIgnoreCase)
			       select i;
		}
	}

	/// <summary>
	/// An immutable pairing of a parsed amount and its source text; the default struct holds null
	/// for both.
	/// </summary>
	public struct CompositeAmount
	{
		private readonly decimal? _value;
		private readonly string _rawText;

		public CompositeAmount(decimal? value, string rawText)
		{
			_value = value;
			_rawText = rawText;
		}

		public decimal? Value
		{
			get { return _value; }
		}

		public string RawText
		{
			get { return _rawText; }
		}

		public override string ToString()
		{
			return string.Format("Value: [{0}], Raw text: [{1}]", _value, _rawText);
		}
	}
}
