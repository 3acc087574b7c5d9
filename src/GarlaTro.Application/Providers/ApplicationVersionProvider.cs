/*
 * Expands ${...} placeholders in a version string on a task started at construction, and returns
 * that same task for any prerequisite. Only AssemblyVersion('name') is recognized, and it is
 * replaced by the loaded assembly's version. Any other placeholder is replaced by its inner text,
 * and a failure while loading an assembly faults the task.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Providers
{
	internal sealed class ApplicationVersionProvider : IPrerequisiteProvider<String>
	{
		/// <summary>
		/// The lazy .+? makes the pattern stop at the first closing brace, so "${a}${b}" gives two
		/// matches.
		/// </summary>
		private readonly Regex                _paramPatternRegex = new Regex(@"\${(?<content>.+?)}", RegexOptions.Compiled);
		private readonly Dictionary<Regex, Func<Match, String>> _wildCardParsers = new Dictionary<Regex, Func<Match, String>>
		{
			{RegexFor("^AssemblyVersion\\('(?<assemblyName>.+)'\\)$"), m => ReadAssemblyVersion(m.Groups["assemblyName"].Value)}
		};
		private readonly Task<String> _versionTask;

		public ApplicationVersionProvider(String versionString, TaskFactory taskFactory)
		{
			Guard.ArgumentIsNotNull(versionString, nameof(versionString));

			_versionTask = taskFactory.StartNew(() => ParseVersionString(versionString));
		}

		public Task<String> GetValueAsync(IPrerequisite prerequisite)
		{
			return _versionTask;
		}

		private static String ReadAssemblyVersion(String assemblyName)
		{
			// Failures from Assembly.Load propagate and fault the version task.
			Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
			if (assembly == null)
			{
				throw new InvalidOperationException($"Could not find assembly with name '{assemblyName}'");
			}
			return assembly.GetName().Version.ToString();
		}

		private static Regex RegexFor(String regex)
		{
			return new Regex(regex, RegexOptions.Compiled);
		}

		/// <summary>
		/// For example, "1.${AssemblyVersion('Foo')}-beta" yields "1.", then Foo's version, then
		/// "-beta", while a string without placeholders comes back unchanged.
		/// </summary>
		private String ParseVersionString(String versionString)
		{
			var builder = new StringBuilder();

			MatchCollection matches = _paramPatternRegex.Matches(versionString);
			Int32 index = 0;
			foreach (Match match in matches)
			{
				if (match.Index < index)
				{
					continue;
				}

				builder.Append(versionString.Substring(index, match.Index - index));
				builder.Append(ParseWildCard(match.Groups["content"].Value));
				index = match.Index + match.Length;
			}
			// The text after the last placeholder is appended here; if there are no matches, this
			// is the whole string.
			builder.Append(versionString.Substring(index, versionString.Length - index));

			return builder.ToString();
		}

		private String ParseWildCard(String wildCard)
		{
			foreach (KeyValuePair<Regex, Func<Match, String>> parser in _wildCardParsers)
			{
				Match match = parser.Key.Match(wildCard);
				if (match.Success)
				{
					return parser.Value(match);
				}
			}
			// An unrecognized placeholder loses only its ${ } wrapper, so "${x}" becomes "x".
			return wildCard;
		}
	}
}
