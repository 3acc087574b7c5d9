/*
 * Defines four compile-time string constants naming kinds of API usage, each value equal to its
 * own member name.
 */
namespace BrariVan.Toolbar.Foundation
{
    public static class ApiUsageConstants
    {
        public const string JSAPI = "JSAPI";
        public const string Synapse = "Synapse";
        public const string Invoke = "Invoke";
        public const string Application = "Application";
    }
}
