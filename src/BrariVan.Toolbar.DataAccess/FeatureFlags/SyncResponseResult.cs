/*
 * Outcome of a flag sync: flags received, failed, not modified, or timed out.
 */
namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public enum SyncResponseResult
    {
        FlagReceived,
        Failed,
        NotModified,
        Timeout
    }
}
