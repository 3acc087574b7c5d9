/*
 * Resource dictionary that cannot be built before a theme is merged: its constructor reads
 * CommonThemeResourceDictionary.Instance.IsThemeLoaded and throws InvalidOperationException when
 * it is false.
 */
using BrariVan.Controls.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace BrariVan.Controls.ThemeSupport
{
    [ExcludeFromCodeCoverage]
    sealed class ThemeLoadedGuardResourceDictionary : ResourceDictionary
    {
        public ThemeLoadedGuardResourceDictionary()
        {
            if (!CommonThemeResourceDictionary.Instance.IsThemeLoaded)
                throw new InvalidOperationException(Resources.ThemeIsNotLoadedException);
        }
    }
}
