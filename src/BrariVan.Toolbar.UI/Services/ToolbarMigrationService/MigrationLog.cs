/*
 * Settings record stored as MigrationLog.settings through YAXLib, holding the list of performed
 * migrations the tracker checks and appends to.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Settings;
using YAXLib;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    [FileName("MigrationLog.settings")]
    [YAXSerializeAs("MigrationLog")]
    public class MigrationLog
    {
        public MigrationLog()
        {
            // Starts with an empty list, so the tracker can query and append without a null check.
            MigrationsRun = new List<PerformedMigrationInfo>();
        }

        [YAXCollection(YAXCollectionSerializationTypes.Recursive, EachElementName = "Migration")] 
        public List<PerformedMigrationInfo> MigrationsRun { get; set; }
    }
}
