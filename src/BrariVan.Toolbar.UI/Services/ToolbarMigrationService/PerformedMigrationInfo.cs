/*
 * One migration log entry serialized by YAXLib; the tracker matches entries on Id plus UserName or
 * Version, depending on the occurrence.
 */
using YAXLib;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    /// <summary>
    /// Information about migration that was performed
    /// </summary>
    public class PerformedMigrationInfo
    {   
        [YAXSerializeAs("Id")]
        public string Id { get; set; }

        [YAXSerializeAs("UserName")]
        public string UserName { get; set; }

        [YAXSerializeAs("Version")]
        public string Version { get; set; }

        [YAXSerializeAs("Step")]
        public MigrationStep Step { get; set; }

        [YAXSerializeAs("Date")]
        public string Date { get; set; }
    }
}
