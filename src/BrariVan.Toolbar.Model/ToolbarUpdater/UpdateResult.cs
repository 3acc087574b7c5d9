/*
 * Describes the outcome of an update check. The shared UpdateNotRequired instance asks for no
 * restart and has no version, while UpdateTo creates a result that asks for a restart into the
 * given version.
 */
namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
    public class UpdateResult : IUpdateResult
    {
        public static readonly UpdateResult UpdateNotRequired = new UpdateResult(restartRequired: false, targetVersion: null);

        public static UpdateResult UpdateTo(string targetVersion)
        {
            return new UpdateResult(restartRequired: true, targetVersion: targetVersion);
        }

        private UpdateResult(bool restartRequired, string targetVersion)
        {
            RestartRequired = restartRequired;
            TargetVersion = targetVersion;
            InsufficientDiskSpace = false;
        }

        public bool RestartRequired { get; }
        public string TargetVersion { get; }
        /// <summary>
        /// The disk-space fields are writable so that a result can be filled in after creation when
        /// free space is too low.
        /// </summary>
        public bool InsufficientDiskSpace { get; set; }
        public long DriveDiskSpaceInGB { get; set; }
        public long MinDiskSpaceRequiredInGB { get; set; }
        public string Drive { get; set; }
    }
}
