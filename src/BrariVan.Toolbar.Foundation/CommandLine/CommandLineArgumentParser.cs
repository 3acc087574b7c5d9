/*
 * Looks up switches in an argument array by a prefix, "/" unless another is given. A bare switch
 * is matched by prefix and name alone. A valued switch is matched by prefix, name and "=", and the
 * rest of the argument is its value.
 */
using System;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.CommandLine
{
    public class CommandLineArgumentParser
    {
        private const string DefaultPrefix = "/";

        private readonly string _prefix;
        private readonly string[] _commandLineArgs;

        public CommandLineArgumentParser(string[] commandLineArgs)
            : this(DefaultPrefix, commandLineArgs)
        {
        }

        public CommandLineArgumentParser(string prefix, string[] commandLineArgs)
        {
            _prefix = prefix;
            _commandLineArgs = commandLineArgs;
        }

        public bool CommandLineArgumentExists(string key)
        {
            var paramName = _prefix + key;
            var paramNameWithEqual = _prefix + key + "=";
            // The bare form is compared ignoring case, but the key= form uses a case-sensitive
            // StartsWith, so /Debug matches key "debug" and /Debug=1 does not.
            return _commandLineArgs.FirstOrDefault(a => a.Equals(paramName, StringComparison.OrdinalIgnoreCase) ||
                                                        a.StartsWith(paramNameWithEqual)) != null;
        }

        public string GetCommandLineArgumentValue(string key)
        {
            var paramPrefix = _prefix + key + "=";
            var param = _commandLineArgs.FirstOrDefault(a => a.StartsWith(paramPrefix));
            // The first matching argument wins; /key= yields an empty string, while a bare /key or
            // no match yields null.
            return param == null ? null : param.Substring(paramPrefix.Length);
        }

        public string GetMandatoryCommandLineArgumentValue(string key)
        {
            var value = GetCommandLineArgumentValue(key);
            if (value == null)
            {
                // The exception's parameter name is set to the key itself.
                throw new ArgumentException("Command line argument '" + key + "' not found", key);
            }
            return value;
        }
    }
}
