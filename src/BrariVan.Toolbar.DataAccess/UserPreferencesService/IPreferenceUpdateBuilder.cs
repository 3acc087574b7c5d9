/*
 * Creates a preference update from a key, a data string and a timestamp.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferenceUpdateBuilder
    {
        IPreferenceUpdate Build(string key, string data, DateTimeOffset timestamp);
    }
}
