/*
 * Builds a cache repository from three path-building functions: the cache and archive paths each
 * take two strings, the updates path takes one.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferencesCacheRepositoryFactory
    {
        IPreferencesCacheRepository Create(Func<string, string, string> getCacheFilePath, Func<string, string, string> getPreferenceArchiveFilePath, Func<string, string> getUpdatesFilePath);
    }
}
