/*
 * Lifecycle steps for preferences: init, saving to disk, server sync with optional retry, cache
 * update, and applying client policies.
 */
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService;

public interface IPreferencesManagerLifecycle
{
    Task<bool> TryInit();

    Task SaveStateOnDisk();

    Task<bool> TrySynchronizeWithServer(bool allowRetry = true);

    Task UpdateCache();

    void SetClientPolicies(PreferencesPoliciesDto policies);
}
