/*
 * Exposes read-only local settings: a version, a trust store path, four boolean switches, and
 * UseSecondaryMsaLoginId, which is a string, not a flag.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface ILocalConfiguration
    {
        string Version { get; }

        bool UseTransparentAuthentication { get; }

        string UseSecondaryMsaLoginId { get; }

        bool UseWebLoginPage { get; }

        string PrivateTrustStorePath { get; }

        bool ForceDisableAuthFallback { get; }

        bool UseLocalChromiumHost { get; }
    }
}
