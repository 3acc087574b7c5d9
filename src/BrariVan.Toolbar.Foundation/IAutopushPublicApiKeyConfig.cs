/*
 * Supplies a primary API key and a backup key as read-only strings.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface IAutopushPublicApiKeyConfig
    {
        string ApiKey { get; }

        string ApiKeyBackup { get; }
    }
}
