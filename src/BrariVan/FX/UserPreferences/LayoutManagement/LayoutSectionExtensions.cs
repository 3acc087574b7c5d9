using System;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal static class LayoutSectionExtensions
    {
        /// <summary>
        /// True when the section holds a metadata value under the name.
        /// </summary>
        public static Boolean Contains(this ILayoutSection section, String propertyName)
        {
            return section.Metadata(propertyName) != null;
        }
    }
}
