using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.PandoraCrashDialog
{
    /// <summary>
    /// The crash dialog shown when the main window's process died: each button closes it with OK
    /// and leaves the user's choice in DialogResult.
    /// </summary>
    public class PandoraCrashDialogViewModel : DialogViewModelBase
    {
        public PandoraCrashDialogViewModel()
        {
            RestartCommand = new ActionCommand(() => CloseWith(PandoraCrashDialogResult.Restart));
            ExitCommand = new ActionCommand(() => CloseWith(PandoraCrashDialogResult.Exit));
            RestartWithFallBackUICommand = new ActionCommand(() => CloseWith(PandoraCrashDialogResult.RestartWithFallBackUI));
        }

        public override string Title => "LanriTia";

        public PandoraCrashDialogResult DialogResult { get; private set; }

        public ICommand RestartCommand { get; }
        public ICommand ExitCommand { get; }
        public ICommand RestartWithFallBackUICommand { get; }

        private void CloseWith(PandoraCrashDialogResult result)
        {
            DialogResult = result;
            Close(true);
        }
    }
}
