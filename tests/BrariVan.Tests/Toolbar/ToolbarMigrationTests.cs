/*
 * Runs real migration discovery over this test assembly. MigrationRegistration finds the nested
 * classes marked with MigrationAttribute, and ToolbarMigrationService, resolved from Autofac,
 * performs those registered for the given MigrationStep. Whether a migration is due comes from a
 * log kept through ISettingsProvider, here the in-memory Settings. Reusing one Settings object
 * between two runs therefore makes the second run look like a later start. Every migration writes
 * its name into Performed, and the tests compare that list after each run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // Migrations found in an assembly, registered by MigrationRegistration and run by
    // ToolbarMigrationService per step, with the tracker's log deciding what is still due.
    public class ToolbarMigrationTests
    {
        /// <summary>
        /// Static because the container creates the migrations, and they have no reference to the
        /// test instance. The list is shared by every test in the class.
        /// </summary>
        internal static readonly List<string> Performed = new List<string>();

        [Fact]
        public async Task Migrations_of_a_step_run_as_their_occurrence_says_and_failures_are_retried()
        {
            var settings = new Settings();
            var migrations = Service(settings);
            var context = new StartupContext(new ToolbarContext(), new PerfMonitor(), null, null);

            await migrations.PerformMigration(context, MigrationStep.StartupAfterLocalSettingsLoaded);
            // First run at StartupAfterLocalSettingsLoaded: all four migrations of that step run,
            // including the one that throws. The rethrowing migration belongs to another step and
            // is left out.
            Assert.Equal(new[] { "always", "failing", "once", "sync" }, Sorted());

            Performed.Clear();
            await migrations.PerformMigration(context, MigrationStep.StartupAfterLocalSettingsLoaded);
            // Second run with the same Settings. test.once (default occurrence) and test.sync
            // (OncePerVersion, same version) are logged as done and skipped. test.always runs
            // because of its occurrence, and test.failing runs again because its failure was not
            // logged as performed.
            Assert.Equal(new[] { "always", "failing" }, Sorted());
        }

        [Fact]
        public async Task A_migration_that_rethrows_fails_the_step_after_the_log_is_saved()
        {
            var settings = new Settings();
            var context = new StartupContext(new ToolbarContext(), new PerfMonitor(), null, null);

            // Only test.rethrow belongs to StartupAfterUserAppsLoaded. Its RethrowException
            // tolerance lets the failure out of the step, wrapped in an ApplicationException whose
            // inner exception is the original.
            var error = await Assert.ThrowsAsync<ApplicationException>(() => Service(settings).PerformMigration(context, MigrationStep.StartupAfterUserAppsLoaded));

            Assert.IsType<InvalidOperationException>(error.InnerException);
            // Exactly one save means the migration log was written before the exception left
            // PerformMigration.
            Assert.Equal(1, settings.Saved);
        }

        [Fact]
        public async Task A_per_user_migration_run_without_a_session_is_not_due_again()
        {
            var tracker = new MigrationTracker(new ToolbarContext(), new Settings());
            var context = new MigrationContext(MigrationStep.StartupAfterLocalSettingsLoaded, null, "3.1.0");
            var meta = new MigrationAttribute("test.per-user", MigrationStep.StartupAfterLocalSettingsLoaded, MigrationOccurrence.OncePerUser);
            // LoadAsync comes first so the tracker has a log to record into and query.
            await tracker.LoadAsync();

            // The context's second argument is null, the case the test name calls running without
            // a session. The record must still count, so the per-user migration is no longer due.
            await tracker.MigrationPerformed(context, meta);

            Assert.False(tracker.ShouldPerformMigration(context, meta));
        }

        /// <summary>
        /// The ordinal sort makes the comparison independent of the order in which the service ran
        /// migrations. The copy is taken under the same lock Record uses.
        /// </summary>
        private static string[] Sorted()
        {
            lock (Performed)
            {
                var performed = Performed.ToArray();
                Array.Sort(performed, StringComparer.Ordinal);
                return performed;
            }
        }

        /// <summary>
        /// Builds a fresh container on each call. The passed Settings instance is the only state
        /// that outlives it, so passing the same one again keeps the migration log.
        /// </summary>
        private static IToolbarMigrationService Service(Settings settings)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new MigrationRegistration(typeof(ToolbarMigrationTests).Assembly, new MigrationsProvider()));
            builder.RegisterInstance(settings).As<ISettingsProvider>();
            builder.RegisterInstance(new ToolbarVersion()).As<IToolbarVersionProvider>();
            builder.RegisterType<ToolbarContext>().As<IToolbarContext>().SingleInstance();
            builder.RegisterType<ToolbarMigrationService>().As<IToolbarMigrationService>();
            return builder.Build().Resolve<IToolbarMigrationService>();
        }

        private static void Record(string name)
        {
            lock (Performed)
            {
                Performed.Add(name);
            }
        }

        /// <summary>
        /// The two-argument attribute leaves the occurrence at its default, which the first test
        /// shows runs only once.
        /// </summary>
        [Migration("test.once", MigrationStep.StartupAfterLocalSettingsLoaded)]
        private sealed class OnceMigration : IAsyncMigration
        {
            public Task Perform(StartupContext startupContext)
            {
                Record("once");
                return Task.CompletedTask;
            }
        }

        [Migration("test.sync", MigrationStep.StartupAfterLocalSettingsLoaded, MigrationOccurrence.OncePerVersion)]
        private sealed class SyncMigration : IMigration
        {
            public void Perform(StartupContext startupContext) => Record("sync");
        }

        [Migration("test.always", MigrationStep.StartupAfterLocalSettingsLoaded, MigrationOccurrence.Always)]
        private sealed class AlwaysMigration : IAsyncMigration
        {
            public Task Perform(StartupContext startupContext)
            {
                Record("always");
                return Task.CompletedTask;
            }
        }

        [Migration("test.failing", MigrationStep.StartupAfterLocalSettingsLoaded)]
        private sealed class FailingMigration : IAsyncMigration
        {
            public Task Perform(StartupContext startupContext)
            {
                Record("failing");
                throw new InvalidOperationException("failing");
            }
        }

        /// <summary>
        /// The only migration at StartupAfterUserAppsLoaded and the only one whose failure is
        /// rethrown; it records nothing in Performed.
        /// </summary>
        [Migration("test.rethrow", MigrationStep.StartupAfterUserAppsLoaded, MigrationOccurrence.Once, MigrationErrorTolerance.RethrowException)]
        private sealed class RethrowingMigration : IAsyncMigration
        {
            public Task Perform(StartupContext startupContext)
            {
                throw new InvalidOperationException("rethrow");
            }
        }

        private sealed class ToolbarVersion : IToolbarVersionProvider
        {
            /// <summary>
            /// Stays fixed across runs, so OncePerVersion migrations are skipped on the second run.
            /// </summary>
            public string Version => "3.1.0";
            public bool IsDevVersion => false;
            public System.Version AssemblyVersion => new System.Version(3, 1, 0);
        }

        // Keeps the migration log in memory, the way the settings files would between two starts.
        private sealed class Settings : ISettingsProvider
        {
            /// <summary>
            /// One stored value per settings type; nothing is stored until the first save.
            /// </summary>
            private readonly Dictionary<Type, object> _stored = new Dictionary<Type, object>();

            public int Saved { get; private set; }

            public Task<T> GetSettingsAsync<T>() where T : new() => Task.FromResult(GetSettings<T>());

            /// <summary>
            /// An unsaved type yields a new default instance each time, and that instance is not
            /// kept.
            /// </summary>
            public T GetSettings<T>() where T : new() => _stored.TryGetValue(typeof(T), out var value) ? (T)value : new T();

            public Task<T> GetUserAccountSettingsAsync<T>() where T : new() => GetSettingsAsync<T>();

            /// <summary>
            /// Ignores isPerUserSettings, so per-user and machine settings share one store.
            /// </summary>
            public bool TryLoadSettings<T>(out T value, bool isPerUserSettings = false)
            {
                var found = _stored.TryGetValue(typeof(T), out var stored);
                value = found ? (T)stored : default(T);
                return found;
            }

            public Task SaveSettingsAsync<T>(T settings)
            {
                _stored[typeof(T)] = settings;
                Saved++;
                return Task.CompletedTask;
            }

            public Task UpdateSettings<T>(Func<T, T> settings) where T : new() => SaveSettingsAsync(settings(GetSettings<T>()));

            /// <summary>
            /// The struct is copied out, changed through the ref and written back by saving;
            /// without the save, the change would be lost with the copy.
            /// </summary>
            public Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct
            {
                var value = GetSettings<T>();
                updateAction(ref value);
                return SaveSettingsAsync(value);
            }

            public Task UpdateSettings<T>(Action<T> updateAction) where T : class, new()
            {
                var value = GetSettings<T>();
                updateAction(value);
                return SaveSettingsAsync(value);
            }

            public Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new() => UpdateSettings(settings);

            public Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new() => UpdateSettings(updateAction);

            public void ClearCaches()
            {
            }
        }
    }
}
