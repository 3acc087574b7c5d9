/*
 * Runs the remote tabs host's rename command against a real title registry and a user who answers
 * the rename flyout through a function. One UserAtTheFlyout object serves as both flyout factories
 * and the flyout itself. The rename view model therefore reaches _answer through
 * CreateWindowRenameFlyout and then ShowAsync. Every flyout shown is logged with its subtitle, the
 * title it suggests and whether it flagged a conflict. Each test starts from a registry that holds
 * one running window titled Trading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Renaming a window in the remote tabs host (the workspace manager's rename command): a free
    /// title is applied at once, a title another window holds brings up the rename flyout with a
    /// unique suggestion, and the user's answer decides.
    /// </summary>
    public class RenameWindowCommandTests
    {
        private sealed class UserAtTheFlyout : IWindowRenameFlyoutViewModelFactory, IFlyoutFactory, IFlyout
        {
            private readonly Func<IWindowRenameFlyoutVm, FlyoutResult> _answer;
            /// <summary>
            /// The view model of the flyout created last. ShowAsync hands it to _answer, so
            /// CreateWindowRenameFlyout must run before ShowAsync.
            /// </summary>
            private IWindowRenameFlyoutVm _shown;

            public UserAtTheFlyout(Func<IWindowRenameFlyoutVm, FlyoutResult> answer)
            {
                _answer = answer;
            }

            public List<(string SubTitle, string Suggested, bool HasConflict)> Shown { get; } = new List<(string, string, bool)>();

            public IFlyoutViewModel CreateWindowRenameFlyout(IWindowRenameFlyoutVm windowRenameViewModel, string title)
            {
                _shown = windowRenameViewModel;
                Shown.Add((title, windowRenameViewModel.WindowTitle, windowRenameViewModel.HasConflict));
                // No flyout view model is needed, because Create ignores its argument and returns
                // this object.
                return null;
            }

            public IFlyout Create(IFlyoutViewModel viewModel) => this;

            public IFlyout ActiveFlyout => null;

            public Task<FlyoutResult> ShowAsync(IWindow parentWindow = null, Rectangle? parentRectangle = null, Action<IntPtr> onContentRenderedAction = null)
                => Task.FromResult(_answer(_shown));

            public IFlyoutViewModel ViewModel => null;

            public Rectangle GetRectangle() => Rectangle.Empty;
        }

        private static RenameWindowCommand Command(WindowsTitleRegistry registry, UserAtTheFlyout user)
            => new RenameWindowCommand(user, registry, user, new TaskFactory(TaskScheduler.Default));

        private static WindowsTitleRegistry RegistryWith(UiKey window, string title)
        {
            var registry = new WindowsTitleRegistry();
            registry.EnableRegistry();
            registry.CoerceAndSetRunning(window, title);
            return registry;
        }

        [Fact]
        public void A_free_title_is_applied_without_asking_the_user()
        {
            UiKey trading = UiKey.Create(), desk = UiKey.Create();
            var registry = RegistryWith(trading, "Trading");
            // The answer throws, so showing any flyout would fail the test.
            var user = new UserAtTheFlyout(_ => throw new InvalidOperationException("no flyout expected"));

            Assert.Equal("Desk", Command(registry, user).Execute(desk, "Desk", null, forceUserDialog: false, isSaved: false).Result);

            Assert.Empty(user.Shown);
            // IsValid is false for the lowercase desk on another window, so Desk is now
            // registered, and title checks ignore case.
            Assert.False(registry.IsValid(trading, "desk"));
        }

        [Fact]
        public void A_title_another_window_holds_asks_with_a_unique_suggestion_and_the_users_title_is_checked_again()
        {
            UiKey trading = UiKey.Create(), other = UiKey.Create();
            var registry = RegistryWith(trading, "Trading");
            // The first answer, trading, clashes with Trading apart from case, so a second flyout
            // follows; the second answer, Desk, is free.
            var answers = new Queue<string>(new[] { "trading", "Desk" });
            var user = new UserAtTheFlyout(vm =>
            {
                vm.WindowTitle = answers.Dequeue();
                return WorkspaceFlyoutResult.Apply;
            });

            Assert.Equal("Desk", Command(registry, user).Execute(other, "Trading", null, forceUserDialog: false, isSaved: false).Result);

            Assert.Equal(2, user.Shown.Count);
            // The first flyout flags the conflict and suggests the clashing title with " (2)"
            // added.
            Assert.Equal(("This view name already exists", "Trading (2)", true), user.Shown[0]);
            // The second flyout still flags a conflict, because the user's answer trading was
            // checked again.
            Assert.True(user.Shown[1].HasConflict);
            Assert.False(registry.IsValid(trading, "Desk"));
        }

        [Fact]
        public void A_forced_rename_the_user_cancels_gives_no_title_and_leaves_the_registry()
        {
            UiKey trading = UiKey.Create();
            var registry = RegistryWith(trading, "Trading");
            var user = new UserAtTheFlyout(_ => FlyoutResult.Cancel);

            // forceUserDialog shows the flyout even though the title is the window's own, and
            // Cancel makes the result null.
            Assert.Null(Command(registry, user).Execute(trading, "Trading", null, forceUserDialog: true, isSaved: false).Result);

            // With no clash, the flyout is titled Rename view and suggests the current title.
            Assert.Equal(("Rename view", "Trading", false), user.Shown[0]);
            // After the cancel, the window still holds Trading in the registry.
            Assert.True(registry.IsValid(trading, "Trading"));
        }
    }
}
