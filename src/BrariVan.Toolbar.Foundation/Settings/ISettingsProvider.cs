/*
 * Loads, saves and updates typed settings, either per user account or not, and can clear cached
 * settings.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Settings
{
    /// <summary>
    /// Passes the item by reference, so an update to a struct changes the caller's value instead of
    /// a copy.
    /// </summary>
    public delegate void ActionRef<T>(ref T item);

    public interface ISettingsProvider
    {
        Task<T> GetSettingsAsync<T>() where T : new();
        T GetSettings<T>() where T : new();
        Task<T> GetUserAccountSettingsAsync<T>() where T : new();
        bool TryLoadSettings<T>(out T value, bool isPerUserSettings = false);
        Task SaveSettingsAsync<T>(T settings);

        /// <summary>
        /// The Func overload returns the replacement value; the Action overloads are limited to
        /// classes, since an Action on a struct would edit a copy.
        /// </summary>
        Task UpdateSettings<T>(Func<T, T> settings) where T : new();
        Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct;
        Task UpdateSettings<T>(Action<T> updateAction) where T : class, new();
        Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new();
        Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new();

        void ClearCaches();
    }
}
