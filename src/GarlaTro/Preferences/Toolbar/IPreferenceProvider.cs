/*
 * Async contract for reading a typed preference wrapped in Preference<T>, and for writing a typed
 * value, both addressed by PreferenceKey.
 */
using System.Threading.Tasks;
using GarlaTro.Preferences.Contracts;

namespace GarlaTro.Preferences.Toolbar
{
    internal interface IPreferenceProvider
    {
        Task<Preference<T>> GetValueAsync<T>(PreferenceKey preferenceKey);
        Task WriteValueAsync<T>(PreferenceKey preferenceKey, T value);
    }
}
