/*
 * Contract that asynchronously supplies auto-update preferences, taking no arguments.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public interface IAutoUpdatePreferencesProvider
    {
        Task<AutoUpdatePreferences> GetAutoUpdatePreferences();
    }
}
