/*
 * Wraps a value between a fixed prefix and suffix; with prefix "[" and suffix "]", "x" becomes
 * "[x]". A null part concatenates as empty.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;

namespace BrariVan.Toolbar.Opus.Service.Model.Converters
{
    internal class ConcatConverter : IConverter
    {
        public ConcatConverter(string prefix, string suffix)
        {
            Prefix = prefix;
            Suffix = suffix;
        }

        public string Prefix { get; private set; }

        public string Suffix { get; private set; }

        public string Convert(string value)
        {
            return Prefix + value + Suffix;
        }
    }
}
