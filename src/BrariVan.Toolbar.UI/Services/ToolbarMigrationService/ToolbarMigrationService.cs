/*
 * Runs the migrations due in a startup step. It loads the migration log, builds a context from the
 * session user and toolbar version, then walks each candidate and asks the tracker whether it is
 * due. A due migration runs under a correlation-id log context. Depending on its error tolerance,
 * a failure is recorded as done, left unrecorded for a later retry, or stops the loop. The log is
 * saved once more at the end, and an exception from a RethrowException migration is rethrown,
 * wrapped, only after that save.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class ToolbarMigrationService : IToolbarMigrationService
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarMigrationService>();
        private readonly IEnumerable<MigrationWithMeta> _possibleMigrations;
        private readonly IMigrationTracker _migrationTracker;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly IToolbarContext _toolbarContext;

        public ToolbarMigrationService(IEnumerable<MigrationWithMeta> possibleMigrations, IMigrationTracker migrationTracker, IToolbarVersionProvider toolbarVersionProvider, IToolbarContext toolbarContext)
        {
            _possibleMigrations = possibleMigrations;
            _migrationTracker = migrationTracker;
            _toolbarVersionProvider = toolbarVersionProvider;
            _toolbarContext = toolbarContext;
        }

        public async Task PerformMigration(StartupContext startupContext, MigrationStep migrationStep)
        {
            // Determine state
            await _migrationTracker.LoadAsync();
            // Null when there is no session; OncePerUser then matches the empty name in the log.
            var userName = _toolbarContext.Session == null ? null : _toolbarContext.Session.UserLogin;
            // The version is compared as text, so a OncePerVersion migration runs again whenever
            // this string changes.
            var version = _toolbarVersionProvider.Version.ToString();

            var migrationContext = new MigrationContext(migrationStep, userName, version);

            // Migration execution
            Exception exception = null;
            foreach (var migration in _possibleMigrations)
            {
                if (_migrationTracker.ShouldPerformMigration(migrationContext, migration.Meta) == false)
                {
                    Log.DebugFormat("Migration job '{0}' should not be performed. Skipping.", migration.Meta.Id);

                    continue;
                }

                using (LogContextExtensions.CreateCorrelationIdContext(migration.Meta.Id))
                {
                    // Every occurrence except Always is tracked in the log, and only those may be
                    // recorded before they run.
                    var syncMigration = migration.Meta.Occurrence == MigrationOccurrence.Once ||
                                        migration.Meta.Occurrence == MigrationOccurrence.OncePerUser ||
                                        migration.Meta.Occurrence == MigrationOccurrence.OncePerVersion;

                    // With MarkAsCompletedOnException the record is written before running, so
                    // even an interrupted run is not retried.
                    bool markRunBeforeLaunch = syncMigration && migration.Meta.ErrorTolerance == MigrationErrorTolerance.MarkAsCompletedOnException;
                    bool migrationSucceeded = false;

                    try
                    {
                        Log.InfoFormat("Executing migration job '{0}'", migration.Meta.Id);

                        if (markRunBeforeLaunch)
                        {
                            await _migrationTracker.MigrationPerformed(migrationContext, migration.Meta);
                        }

                        // Reading Value creates the migration on first use, so a resolve failure
                        // is caught like a failed run. After ConfigureAwait(false) the rest of the
                        // loop may continue off the caller's synchronization context.
                        await migration.Value.Perform(startupContext).ConfigureAwait(false);
                        migrationSucceeded = true;
                    }
                    catch (Exception ex)
                    {
                        Log.WarnFormat("Failed to execute migration job '{0}'", ex, migration.Meta.Id);

                        if (migration.Meta.ErrorTolerance == MigrationErrorTolerance.RethrowException)
                        {
                            Log.Debug("Saving install log before rethrowing exception.");

                            exception = ex;
                            // Breaking skips every later migration in this step; the log is still
                            // saved below before the rethrow.
                            break;
                        }

                        // MarkAsCompletedOnException turns the failure into success;
                        // DoNotMarkAsCompletedOnException leaves it unrecorded, so the tracker
                        // reports it as due again next time.
                        migrationSucceeded = migration.Meta.ErrorTolerance == MigrationErrorTolerance.MarkAsCompletedOnException;
                    }

                    if (migrationSucceeded)
                    {
                        Log.DebugFormat("Migration job '{0}' completed.", migration.Meta.Id);
                        // Skipped when the record was already written before launch, avoiding a
                        // second save.
                        if (markRunBeforeLaunch == false)
                        {
                            await _migrationTracker.MigrationPerformed(migrationContext, migration.Meta);
                        }
                    }
                    else
                    {
                        Log.DebugFormat("Migration job '{0}' failed.", migration.Meta.Id);
                    }
                }
            }

            // Runs even after a break, so the log is stored before any exception is rethrown.
            await _migrationTracker.SaveAsync().ConfigureAwait(false);

            if (exception != null)
            {
                // NOTE: consciously did not include the exception details since they will be written in the install log above 
                // and most of these installs are silent...
                throw new ApplicationException("Exception during migration", exception);
            }
        }
   }
}
