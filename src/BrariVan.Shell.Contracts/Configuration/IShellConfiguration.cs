/*
 * Exposes settings for the shell's windows and about box. These include title templates, contact
 * and terms paths, icon and help paths, support contact details, button and splash texts, the
 * default theme name, and whether the preferences window is modal.
 */
namespace BrariVan.Shell.Contracts.Configuration
{
    public interface IShellConfiguration
    {
        string MainWindowTitleTemplate { get; }
        string AboutWindowTitleTemplate { get; }
        string StatusWindowTitleTemplate { get; }
        string AboutContactUsPath { get; }
        string AboutTermsAndConditionsPath { get; }
        string TermsAndConditionsUrl { get; }
        string ApplicationTitle { get; }
        /// <summary>
        /// This is the only flag among these settings; the rest are plain strings.
        /// </summary>
        bool IsUserPreferencesWindowModal { get; }
        string ApplicationIconPath { get; }
        string HelpPath { get; }
        string WindowTitleTemplate { get; }
        string ContactSupportTeamText { get; }
        string ContactSupportTeamEmail { get; }
        string AboutButtonText { get; }
        string ExitButtonText { get; }
        string SplashScreenText { get; }
        string DefaultShellThemeName { get; }

        string Application { get; }
        string MisApplicationSuite { get; }
    }
}
