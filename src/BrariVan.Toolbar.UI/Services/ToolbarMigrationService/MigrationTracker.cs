/*
 * Decides whether a migration's metadata calls for it to run in the current step and records
 * completed runs in the migration log kept through the settings provider. LoadAsync must be called
 * before ShouldPerformMigration or MigrationPerformed, since both read the loaded log.
 * MigrationPerformed saves the log after each record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationTracker : IMigrationTracker
    {
        private static readonly ILog Log = LogManager.GetLogger<MigrationTracker>();
        private readonly IToolbarContext _toolbarContext;
        private readonly ISettingsProvider _settingsProvider;
        private MigrationLog _migrationLog;

        public MigrationTracker(IToolbarContext toolbarContext, ISettingsProvider settingsProvider)
        {
            _toolbarContext = toolbarContext;
            _settingsProvider = settingsProvider;
        }

        public async Task LoadAsync()
        {
            _migrationLog = await _settingsProvider.GetSettingsAsync<MigrationLog>();
        }

        public async Task SaveAsync()
        {
            await _settingsProvider.SaveSettingsAsync(_migrationLog);
        }

        /// <summary>
        /// The step must match first. Always runs whatever the log says; Once looks for any entry
        /// with the id; OncePerUser and OncePerVersion also require the same user or version.
        /// Example: a OncePerVersion migration with id A logged only for version 2.0 returns true
        /// when the context version is 3.0.
        /// </summary>
        public bool ShouldPerformMigration(MigrationContext migrationContext, IMigrationMeta migrationMeta)
        {
            // Check Step
            if (migrationContext.Step != migrationMeta.Step)
            {
                return false;
            }

            // Check Occurrence

            // Always
            if (migrationMeta.Occurrence == MigrationOccurrence.Always)
            {
                return true;
            }

            // Once Ever
            if (migrationMeta.Occurrence == MigrationOccurrence.Once &&
                _migrationLog.MigrationsRun.All(m => m.Id != migrationMeta.Id))
            {
                return true;
            }

            //  Once Per User
            var currentUserName = (_toolbarContext.Session != null ? _toolbarContext.Session.UserLogin : null) ?? string.Empty;
            if (migrationMeta.Occurrence == MigrationOccurrence.OncePerUser && 
                _migrationLog.MigrationsRun.Any(m => m.Id == migrationMeta.Id && m.UserName == currentUserName) == false)
            {
                return true;
            }

            // Once Per Version
            if (migrationMeta.Occurrence == MigrationOccurrence.OncePerVersion &&
                _migrationLog.MigrationsRun.Any(m => m.Id == migrationMeta.Id && m.Version == migrationContext.Version) == false)
            {
                return true;
            }

            
            // Reached when the log already holds a matching entry for a Once, OncePerUser or
            // OncePerVersion migration, or for any other occurrence value.
            return false;
        }

        /// <summary>
        /// Builds a log entry from the context; Date is the local time as text.
        /// </summary>
        public async Task MigrationPerformed(MigrationContext migrationContext, IMigrationMeta migrationMeta)
        {
            var migrationInfo = new PerformedMigrationInfo
            {
                Id = migrationMeta.Id,
                Step = migrationContext.Step,
                Date = DateTimeOffset.Now.ToString(),
                Version = migrationContext.Version,
                UserName = migrationContext.UserName ?? string.Empty
            };

            // Removes the entries this record replaces, keeping one entry per id, or one per id
            // and user for OncePerUser and one per id and version for OncePerVersion. Example:
            // OncePerUser for user B removes only entries with the same id and user B.
            _migrationLog.MigrationsRun.RemoveAll(x => x.Id == migrationInfo.Id
                                                    && (x.UserName == migrationInfo.UserName || migrationMeta.Occurrence != MigrationOccurrence.OncePerUser)
                                                    && (x.Version == migrationInfo.Version || migrationMeta.Occurrence != MigrationOccurrence.OncePerVersion));

            _migrationLog.MigrationsRun.Add(migrationInfo);

            // Persists right away, so the record is stored even if a later migration in the same
            // run fails.
            await SaveAsync();
        }
    }
}
