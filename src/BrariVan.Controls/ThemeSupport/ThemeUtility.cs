/*
 * Builds a ResourceDictionary from a module name and a resource path, both checked as non-empty,
 * by joining them into a relative URI: "BrariVan" and "component/X.xaml" give
 * "/BrariVan;component/X.xaml".
 */
using BrariVan.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace BrariVan.Controls.ThemeSupport
{
    public static class ThemeUtility
    {
        [ExcludeFromCodeCoverage]
        public static ResourceDictionary LoadResourceDictionary(string module, string resource)
        {
            Guard.ArgumentIsNotEmpty(module, "module");
            Guard.ArgumentIsNotEmpty(resource, "resource");

            return new ResourceDictionary
            {
                Source = new Uri($"/{module};{resource}", UriKind.Relative)
            };
        }
    }
}
