/*
 * Preferences service calls: save one update against a cached timestamp and entity tag, load all
 * data or only a diff, and set policies.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IUserPreferencesServiceClient
    {
        Task<ISaveOperationResult> SaveData(IPreferenceUpdate update, DateTimeOffset? cacheTimestamp, string entityTag);
        Task<IPreferencesDiff> LoadData(bool skipServerCache);
        /// <summary>
        /// Takes the same timestamp and tag types that IPreferencesDiff returns.
        /// </summary>
        Task<IPreferencesDiff> LoadDataDiff(DateTimeOffset? timestamp, string entityTag);
        void SetPolicies(PreferencesPoliciesDto policies);
    }
}
