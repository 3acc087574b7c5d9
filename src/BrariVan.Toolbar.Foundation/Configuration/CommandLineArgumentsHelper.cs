/*
 * Extension methods that edit a list of "/Name" or "/Name=value" switches in place and return the
 * same list, so calls can be chained. A switch matches by name case-insensitively, whether it is
 * bare or has a value.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    public static class CommandLineArgumentsHelper
    {
        /// <summary>
        /// Rewrites only the first match and appends when there is none. For example, a list
        /// holding "/location=UAT" updated with Location and PROD becomes "/Location=PROD"; a null
        /// value gives "/Location=".
        /// </summary>
        public static List<string> AddOrUpdateArgument(this List<string> arguments, string argumentName, object value)
        {
            var toolbarArgument = "/" + argumentName;
            var toolbarArgumentWithValue = string.Format("{0}={1}", toolbarArgument, value);
            for (int i = 0; i < arguments.Count; i++)
            {
                var argument = arguments[i];
                // Requiring "=" right after the name keeps "/Loc" from matching "/Location=X".
                if (string.Equals(argument, toolbarArgument, StringComparison.OrdinalIgnoreCase) ||
                    argument.StartsWith(toolbarArgument + "=", StringComparison.OrdinalIgnoreCase))
                {
                    arguments[i] = toolbarArgumentWithValue;
                    return arguments;
                }
            }
            arguments.Add(toolbarArgumentWithValue);
            return arguments;
        }

        public static List<string> RemoveArgument(this List<string> arguments, string argumentName)
        {
            var toolbarArgument = "/" + argumentName;
            var toolbarArgumentWithValue = toolbarArgument + "=";
            // All matches are copied out first, so the list is not changed while Where enumerates
            // it. Each Remove then drops one equal entry, so duplicates are removed as well.
            var argsToRemove =
                arguments.Where(a =>
                    string.Equals(a, toolbarArgument, StringComparison.OrdinalIgnoreCase) ||
                    a.StartsWith(toolbarArgumentWithValue, StringComparison.OrdinalIgnoreCase)).ToArray();

            foreach (var arg in argsToRemove)
            {
                arguments.Remove(arg);
            }

            return arguments;
        }
    }
}
