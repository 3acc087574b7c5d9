using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Flyout;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// The shut-down flyout of the exit workspace command: it reports the exit choice to remember
    /// (the one the command persists) only while the user asks for it to be remembered.
    /// (Its name validation and command re-query need PresentationFramework, absent under Mono.)
    /// </summary>
    public class CloseLayoutFlyoutTests
    {
        private static CloseLayoutFlyoutVm CloseFlyout(DontAskExitChoice remembered, List<FlyoutResult> results)
        {
            var vm = new CloseLayoutFlyoutVm("Shut down", "Layout 1", "description", name => true, "Exit without saving",
                "Save & exit", "Shut down", null, false, remembered);
            vm.FlyoutContentComplete += results.Add;
            return vm;
        }

        [Fact]
        public void Shut_down_flyout_reports_the_exit_choice_to_remember_only_when_asked_to()
        {
            var results = new List<FlyoutResult>();

            var notRemembered = CloseFlyout(DontAskExitChoice.None, results);
            notRemembered.SaveAndExitCommand.Command.Execute(null);
            Assert.Equal(DontAskExitChoice.None, notRemembered.DontAskExitChoice);

            var saving = CloseFlyout(DontAskExitChoice.None, results);
            saving.CheckMyChoiceCommand.Command.Execute(null);
            saving.SaveAndExitCommand.Command.Execute(null);
            Assert.Equal(DontAskExitChoice.ExitWithSave, saving.DontAskExitChoice);

            // A choice remembered earlier shows as checked; taking the other exit remembers that one.
            var discarding = CloseFlyout(DontAskExitChoice.ExitWithSave, results);
            Assert.True(discarding.RememberChoice);
            discarding.DiscardCommand.Command.Execute(null);
            Assert.Equal(DontAskExitChoice.ExitWithoutSave, discarding.DontAskExitChoice);
            discarding.UnCheckMyChoiceCommand.Command.Execute(null);
            Assert.Equal(DontAskExitChoice.None, discarding.DontAskExitChoice);

            Assert.Equal(new FlyoutResult[] { WorkspaceFlyoutResult.SaveAndExit, WorkspaceFlyoutResult.SaveAndExit, WorkspaceFlyoutResult.DiscardAndExit }, results);
        }
    }
}
