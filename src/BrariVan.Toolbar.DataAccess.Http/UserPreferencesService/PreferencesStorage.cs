/*
 * On-disk envelope for a snapshot: `Data` holds compact JSON text of the preferences.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    public class PreferencesStorage
    {
        public DateTimeOffset? Timestamp { get; set; }

        public string Data { get; set; }

        public string EntityTag { get; set; }
    }
}
