/*
 * Exposes application-level settings: an icon URI, the title, splash text for an empty stage, a
 * help path and an optional default theme.
 */
using System;
using BrariVan.Controls.ThemeSupport;

namespace BrariVan.Shell.Contracts.Configuration
{
    public interface IApplicationConfiguration
    {
        Uri ApplicationIconUri { get; }
        string ApplicationTitle { get; }
        string SplashScreenEmptyStageText { get; }
        string HelpPath { get; }
        InstalledTheme? DefaultTheme { get; }
        
        string Application { get; }
        string MisApplicationSuite { get; }
    }
}
