/*
 * Formats a Type as readable text, cutting the backtick arity suffix from generic names and
 * recursing into type arguments; for example Dictionary<string, List<int>> becomes
 * Dictionary<String,List<Int32>>.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Autofac;
using Autofac.Core;
using Autofac.Core.Lifetime;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.UI
{
	public static class ContainerInstrumentation
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ContainerInstrumentation));

		public static string PrettyPrintTypeName(Type type)
		{
			var sb = new StringBuilder();
			if (type.IsGenericType)
			{
				sb.Append(type.Name.Substring(0, type.Name.IndexOf("`", StringComparison.Ordinal)));
				sb.Append("<");
				Type[] pars = type.GetGenericArguments();
				// Arguments are joined with a comma and no space.
				sb.Append(string.Join(",", pars.Select(PrettyPrintTypeName)));
				sb.Append(">");
			}
			else
			{
				sb.Append(type.Name);
			}
			return sb.ToString();
		}
	}
}
