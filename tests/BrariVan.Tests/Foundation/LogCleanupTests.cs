/*
 * Runs LogCleanupService on a temporary folder whose files are given chosen last-write times, to
 * see which files survive cleanup before the logs are sent. The preferences manager passed in
 * reports that it is unavailable and throws from every other member, so no preference value can
 * ever reach the cleanup. One test checks the default age limit and the blocked file kinds; the
 * other shows that an override age stricter than the default is applied.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // Log shipping's cleanup of an app's logs before they are sent, with the default limits when
    // preferences are unavailable.
    public sealed class LogCleanupTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance; Dispose deletes it.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));

        public LogCleanupTests()
        {
            // The sub folder exists from the start so a test can check that it is removed once it
            // is empty.
            Directory.CreateDirectory(Path.Combine(_directory, "sub"));
        }

        [Fact]
        public async Task Files_past_the_age_limit_and_blocked_kinds_go_and_fresh_logs_stay()
        {
            // One day old; it is expected to stay.
            Write("app.log", DateTime.Now.AddDays(-1));
            // 31 days old; it is expected to go under the default limit.
            Write("old.log", DateTime.Now.AddDays(-31));
            // The upper-case extension is still removed, so extensions are compared without regard
            // to case.
            Write(Path.Combine("sub", "tool.EXE"), DateTime.Now);
            Write("run.bat", DateTime.Now);
            var cleanup = new LogCleanupService(null, new FileSystem(), () => new UnavailablePreferences());

            await cleanup.CleanupAppLogsBeforeSending(_directory);

            var left = Directory.GetFiles(_directory, "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToArray();
            // Only the one-day-old log is left, in any folder.
            Assert.Equal(new[] { "app.log" }, left);
            // The sub folder goes once its only file is deleted.
            Assert.False(Directory.Exists(Path.Combine(_directory, "sub")));
        }

        [Fact]
        public async Task A_stricter_override_age_than_the_preference_applies()
        {
            Write("app.log", DateTime.Now.AddHours(-3));
            var cleanup = new LogCleanupService(null, new FileSystem(), () => new UnavailablePreferences());

            // 1.0 / 24 of a day is one hour, so the three-hour-old log is too old here, although
            // the default limit keeps a file that is a day old.
            await cleanup.CleanupAppLogsBeforeSending(_directory, new CleanUpPreferenceOverride { MaxLogFileAgeInDays = 1.0 / 24 });

            Assert.Empty(Directory.GetFiles(_directory, "*", SearchOption.AllDirectories));
        }

        private void Write(string name, DateTime lastWrite)
        {
            var path = Path.Combine(_directory, name);
            File.WriteAllText(path, "line");
            // Set after the write, because writing the file resets its last-write time to now.
            File.SetLastWriteTime(path, lastWrite);
        }

        public void Dispose()
        {
            try { Directory.Delete(_directory, true); } catch (IOException) { }
        }

        private sealed class UnavailablePreferences : IPreferencesManager
        {
            public bool IsAvailable => false;
            /// <summary>
            /// Empty accessors, so any subscription is simply dropped.
            /// </summary>
            public event Action<PreferenceUpdateDto> PreferenceUpdated { add { } remove { } }
            public event Action<string> OnValidationError { add { } remove { } }
            public Task<string> Get(string key) => throw new InvalidOperationException();
            public Task Set(string key, string value, bool raiseEventOnChange = false) => throw new InvalidOperationException();
            public Task<T> GetValueAsync<T>(string key, T defaultValue = default) => throw new InvalidOperationException();
            public Task WriteValueAsync<T>(string key, T value) => throw new InvalidOperationException();
            public Task ArchiveCurrentStateAsync(string suffix) => throw new InvalidOperationException();
            public Task<bool> TryInit() => throw new InvalidOperationException();
            public Task SaveStateOnDisk() => throw new InvalidOperationException();
            public Task<bool> TrySynchronizeWithServer(bool allowRetry = true) => throw new InvalidOperationException();
            public Task UpdateCache() => throw new InvalidOperationException();
            public void SetClientPolicies(PreferencesPoliciesDto policies) => throw new InvalidOperationException();
        }
    }
}
