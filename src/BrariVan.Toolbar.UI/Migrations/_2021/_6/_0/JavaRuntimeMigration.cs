/*
 * Moves each Java runtime folder one level down into a GLOBAL subfolder of its parent. This is
 * done for the shared runtime application directory and for every folder under the apps directory
 * whose name starts with the runtime's package storage alias followed by a hyphen. It runs once at
 * startup after local settings are loaded. An exception still marks it completed, so a failed move
 * is not retried on later startups.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.UI.Services;
using System.IO;
using System.Linq;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using ToolbarStartupService = BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Migrations._2021._6._0
{
    [Migration(
        id: "JavaRuntimeMigration",
        step: MigrationStep.StartupAfterLocalSettingsLoaded,
        occurrence: MigrationOccurrence.Once,
        errorTolerance: MigrationErrorTolerance.MarkAsCompletedOnException
        )]
    internal class JavaRuntimeMigration : IMigration
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;

        public JavaRuntimeMigration(IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileSystem fileSystem)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
        }

        public void Perform(ToolbarStartupService.StartupContext startupContext)
        {
            // The shared runtime directory is processed in addition to the per-app folders matched
            // below; the Concat appends it after them.
            var globalAppDirectory = _toolbarDirectoriesProvider.GetApplicationDirectory("tb_java_runtime");

            _fileSystem.TryGetDirectories(_toolbarDirectoriesProvider.AppsDirectory, out var appDirs);

            // A folder named, for example, alias-123 matches while one named alias alone does not,
            // because the hyphen is part of the prefix being tested.
            foreach (var dir in appDirs.Where(s => Path.GetFileName(s).StartsWith(WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime") + "-"))
                .Concat(new[] { globalAppDirectory }))
            {
                _fileSystem.TryGetDirectories(dir, out var runtimes);

                foreach (var runtime in runtimes)
                {
                    // Each runtime moves into a GLOBAL subfolder of its own parent folder. An
                    // existing GLOBAL folder is also listed here and is skipped.
                    if (string.Equals(Path.GetFileName(runtime), "GLOBAL", System.StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    _fileSystem.MoveDirectory(runtime, Path.Combine(dir, "GLOBAL", Path.GetFileName(runtime)));
                }
            }
        }
    }
}
