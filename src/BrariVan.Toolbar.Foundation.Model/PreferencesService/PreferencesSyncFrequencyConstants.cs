/*
 * Sync intervals in seconds, derived from a 12-second base: throttle is 12*25=300, regular is
 * 300-3=297, and cache update is 300*6-5=1795.
 */
namespace BrariVan.Toolbar.Foundation.Model.PreferencesService;

public static class PreferencesSyncFrequencyConstants
{
    public const int LayoutUpdateFrequencySeconds = 12;
    public const int LayoutUpdateThrottleSeconds = LayoutUpdateFrequencySeconds * 25;
    public const int RegularUpdateFrequencySeconds = LayoutUpdateFrequencySeconds * 25 - 3;
    public const int UpdateCacheFrequencySeconds = LayoutUpdateThrottleSeconds * 6 - 5;
}
