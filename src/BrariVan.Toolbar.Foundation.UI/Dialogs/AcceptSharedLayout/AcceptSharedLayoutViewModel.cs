/*
 * The accept dialog for a shared layout. Each button's command stores its action as the result and
 * closes the dialog. The result starts as CloseWindow, so a window closed without a command
 * reports CloseWindow. Whoever opens the dialog fills SharingDetailsText and clears IsLoading.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.AcceptSharedLayout
{
    /// <summary>
    /// The accept dialog for a shared layout: shows who shared how many views, and closes with the
    /// button the user chose (closing the window counts as CloseWindow).
    /// </summary>
    public class AcceptSharedLayoutViewModel : DialogViewModelBase
    {
        private string _sharingDetailsText;
        /// <summary>
        /// Starts true, so the dialog shows as loading until its owner sets it false.
        /// </summary>
        private bool _isLoading = true;

        public AcceptSharedLayoutViewModel()
        {
            AcceptAndOpen = new ActionCommand(() => CloseWith(AcceptSharedLayoutDialogAction.AcceptAndOpen));
            Accept = new ActionCommand(() => CloseWith(AcceptSharedLayoutDialogAction.Accept));
            CloseWindow = new ActionCommand(() => CloseWith(AcceptSharedLayoutDialogAction.CloseWindow));
        }

        public override string Title => "Accept shared layout";

        public AcceptSharedLayoutDialogAction DialogResult { get; private set; } = AcceptSharedLayoutDialogAction.CloseWindow;

        public ICommand AcceptAndOpen { get; }
        public ICommand Accept { get; }
        public ICommand CloseWindow { get; }

        public string SharingDetailsText
        {
            get => _sharingDetailsText;
            set
            {
                if (value == _sharingDetailsText) return;
                _sharingDetailsText = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        private void CloseWith(AcceptSharedLayoutDialogAction action)
        {
            DialogResult = action;
            // Passes true for the two accept actions and false for CloseWindow.
            Close(action != AcceptSharedLayoutDialogAction.CloseWindow);
        }
    }
}
