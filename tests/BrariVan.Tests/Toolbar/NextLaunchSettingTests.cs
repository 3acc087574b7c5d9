/*
 * Checks NextApplicationLaunchSettingProvider against an in-memory ISettingsProvider, storing each
 * value through one call and reading it back through another. xUnit's per-test instance gives each
 * test fresh settings.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // What the toolbar keeps for its next launch and for the session-expiry dialogs, in the user's
    // local settings when layouts don't roam: the preselected layout is read once, and the
    // workspace's layout and exit choices read back as the toolbar stored them.
    public class NextLaunchSettingTests
    {
        /// <summary>
        /// The layout manager is a bare fake; these tests only go through the settings.
        /// </summary>
        private readonly NextApplicationLaunchSettingProvider _provider =
            new NextApplicationLaunchSettingProvider(new LocalSettings(), new ToolbarUpdaterTests.Fake<ILayoutManager>().Object);

        [Fact]
        public async Task A_preselected_layout_is_handed_out_once()
        {
            await _provider.PreselectLayoutForNextLaunch(LayoutSelection.Saved);
            await _provider.PreselectLayoutIdForNextLaunch("7");

            // The two preselections are independent: reading the layout leaves the id in place,
            // and each read clears only its own value, so both second reads give null.
            Assert.Equal(LayoutSelection.Saved, await _provider.GetPreselectedLayoutToLoad());
            Assert.Equal("7", await _provider.GetPreselectedLayoutIdToLoad());
            Assert.Null(await _provider.GetPreselectedLayoutToLoad());
            Assert.Null(await _provider.GetPreselectedLayoutIdToLoad());
        }

        [Theory]
        [InlineData(LayoutSelection.Saved, LayoutChoice.Saved)]
        [InlineData(LayoutSelection.Running, LayoutChoice.Recent)]
        [InlineData(null, LayoutChoice.None)]
        public async Task The_remembered_layout_reads_back_as_the_workspace_choice(LayoutSelection? remembered, LayoutChoice expected)
        {
            // Stored as the toolbar's LayoutSelection and read back as the workspace's
            // LayoutChoice: Saved stays Saved, Running becomes Recent and nothing stored becomes
            // None.
            await _provider.SetRememberedLayoutChoice(remembered);

            Assert.Equal(expected, await _provider.GetLayoutChoice());
        }

        [Theory]
        [InlineData(DontAskExitSelectionResult.ExitWithSave, DontAskExitChoice.ExitWithSave)]
        [InlineData(DontAskExitSelectionResult.ExitWithoutSave, DontAskExitChoice.ExitWithoutSave)]
        [InlineData(null, DontAskExitChoice.None)]
        public async Task The_remembered_exit_answer_reads_back_as_the_workspace_choice(DontAskExitSelectionResult? remembered, DontAskExitChoice expected)
        {
            // The same round trip for the exit answer, where a stored null reads back as None.
            await _provider.SetRememberedDontAskExitChoice(remembered);

            Assert.Equal(expected, await _provider.GetDontAskExitChoice());
        }

        // The user's local settings, kept in memory.
        private sealed class LocalSettings : ISettingsProvider
        {
            /// <summary>
            /// The one settings object that both reads and updates act on, so an update is seen by
            /// the next read.
            /// </summary>
            private readonly SessionExpiredRestartSettings _settings = new SessionExpiredRestartSettings();

            /// <summary>
            /// The cast through object assumes every T asked for is SessionExpiredRestartSettings.
            /// </summary>
            public Task<T> GetUserAccountSettingsAsync<T>() where T : new() => Task.FromResult((T)(object)_settings);
            public Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new()
            {
                updateAction((T)(object)_settings);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Members the provider is not meant to use throw, so any use of them fails the test.
            /// </summary>
            public Task<T> GetSettingsAsync<T>() where T : new() => throw new NotSupportedException();
            public T GetSettings<T>() where T : new() => throw new NotSupportedException();
            public bool TryLoadSettings<T>(out T value, bool isPerUserSettings = false) => throw new NotSupportedException();
            public Task SaveSettingsAsync<T>(T settings) => throw new NotSupportedException();
            public Task UpdateSettings<T>(Func<T, T> settings) where T : new() => throw new NotSupportedException();
            public Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct => throw new NotSupportedException();
            public Task UpdateSettings<T>(Action<T> updateAction) where T : class, new() => throw new NotSupportedException();
            public Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new() => throw new NotSupportedException();
            public void ClearCaches() { }
        }
    }
}
