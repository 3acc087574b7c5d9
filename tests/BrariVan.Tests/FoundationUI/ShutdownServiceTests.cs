/*
 * One Fakes object stands in for the internal shutdown, the confirmation dialog factory and the
 * layout launch settings, and writes every call into a shared log. The tests check both which
 * steps happen and in what order. The fake ShutdownAsync runs its before-steps callback before
 * logging the shutdown. A "preselect" entry ahead of "shutdown" therefore shows that the
 * preselection was passed as that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UserSettings;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The shutdown service picks from the shutdown method whether to ask the user and which
    // layout the next start preselects; the preselection runs inside the internal shutdown,
    // before its steps.
    public class ShutdownServiceTests
    {
        /// <summary>
        /// xUnit creates a new test-class instance for each test, so every test starts with an
        /// empty log.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        [Fact]
        public async Task A_silent_passive_shutdown_preselects_the_saved_layout_before_the_shutdown_steps()
        {
            // Confirmation would be given, yet a silent passive shutdown never asks, so no "asked"
            // entry may appear.
            await Service(confirm: true).ShutdownWithConfirmationAsync(ShutdownReason.ShutdownFromToolbarTrayMenu, ShutdownMethod.SilentPassive);

            Assert.Equal(new[] { "preselect Saved", "shutdown ShutdownFromToolbarTrayMenu" }, _log);
        }

        [Theory]
        [InlineData(ShutdownMethod.SilentActive, true)]
        [InlineData(ShutdownMethod.PromptPassive, true)]
        [InlineData(ShutdownMethod.PromptActive, false)]
        public async Task Other_shutdowns_that_go_ahead_preselect_the_running_layout(ShutdownMethod method, bool confirm)
        {
            await Service(confirm).ShutdownWithConfirmationAsync(ShutdownReason.ShutdownOnSystemSessionEnding, method);

            // SilentActive does not ask; PromptPassive and PromptActive do. PromptActive still
            // shuts down even though the dialog answers false.
            var asked = method == ShutdownMethod.SilentActive ? new string[0] : new[] { "asked" };
            Assert.Equal(asked.Concat(new[] { "preselect Running", "shutdown ShutdownOnSystemSessionEnding" }), _log);
        }

        [Fact]
        public async Task A_prompted_passive_shutdown_the_user_declines_does_not_shut_down()
        {
            bool? confirmed = null;

            // The user declines; the callback receives false.
            await Service(confirm: false).ShutdownWithConfirmationAsync(ShutdownReason.ShutdownFromToolbarTrayMenu, ShutdownMethod.PromptPassive,
                shutdownConfirmedAction: c => confirmed = c);

            Assert.False(confirmed);
            // After the refusal there is neither a preselection nor a shutdown.
            Assert.Equal(new[] { "asked" }, _log);
        }

        private ShutdownService Service(bool confirm)
        {
            var fake = new Fakes(_log, confirm);
            // The same fake fills all three constructor roles, so all their calls land in one log.
            return new ShutdownService(fake, fake, fake);
        }

        private sealed class Fakes : IInternalShutdownService, IConfirmationOnToolbarShutdownDialogFactory, IApplicationLaunchSettingProvider
        {
            private readonly List<string> _log;
            private readonly bool _confirm;

            public Fakes(List<string> log, bool confirm)
            {
                _log = log;
                _confirm = confirm;
            }

            /// <summary>
            /// actionBeforeExit is ignored; only the before-steps callback matters to these tests.
            /// </summary>
            public async Task ShutdownAsync(ShutdownReason shutdownReason, Func<Task> actionBeforeShutdownSteps = null, Func<Task> actionBeforeExit = null)
            {
                if (actionBeforeShutdownSteps != null)
                    await actionBeforeShutdownSteps();
                _log.Add("shutdown " + shutdownReason);
            }

            public Task<bool> ShowCloseConfirmationDialog()
            {
                _log.Add("asked");
                return Task.FromResult(_confirm);
            }

            public Task PreselectLayoutForNextLaunch(LayoutSelection layoutSelection)
            {
                _log.Add("preselect " + layoutSelection);
                return Task.FromResult(0);
            }

            /// <summary>
            /// The preselection queries and the id-based preselection are not exercised and return
            /// null or completed tasks.
            /// </summary>
            public Task<LayoutSelection?> GetPreselectedLayoutToLoad() => Task.FromResult<LayoutSelection?>(null);

            public Task<string> GetPreselectedLayoutIdToLoad() => Task.FromResult<string>(null);

            public Task PreselectLayoutIdForNextLaunch(string layoutId) => Task.FromResult(0);
        }
    }
}
