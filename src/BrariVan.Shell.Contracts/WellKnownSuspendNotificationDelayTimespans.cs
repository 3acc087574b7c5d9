/*
 * Holds one fixed string name for the default suspend notification delay.
 */
namespace BrariVan.Shell.Contracts
{
    public class WellKnownSuspendNotificationDelayTimespans
    {
        public static readonly string DefaultTimespan = "WellKnownSuspendNotificationDelayTimespansDefaultTimespan";
    }
}
