/*
 * Fixed sample data for the load-failure screen: placeholder texts, the local-IT flag set, and
 * commands that do nothing, with only page reload disabled.
 */
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using System.Windows.Input;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure
{
    internal class LoadFailureViewModelStub: ILoadFailureViewModel
    {
        public string Reason { get; } = "some issue in the code";
        public string AppName { get; } = "FX Spots & Outrights";
        public string LastTimeUpdatedString { get; } = "just now";
        public string ProgressText { get; } = "Reloading...";
        public bool IsLocalItIssue { get; } = true;

        /// <summary>
        /// Unlike LoadFailureViewModel, this follows ReloadAppCommand, so it is true even though
        /// ReloadPageCommand cannot execute.
        /// </summary>
        public bool ShowCounter => ReloadAppCommand.CanExecute(null);

        public bool InProgress { get; set; }
        public ICommand ReloadAppCommand { get; } = new ActionCommand(() => { }, () => true);
        public ICommand CopyFailedUrlCommand { get; } = new ActionCommand(() => { }, () => true);
        public ICommand ReloadPageCommand { get; } = new ActionCommand(() => { }, () => false);
        public ICommand OpenSupportContactsCommand { get; } = new ActionCommand(() => { }, () => true);
    }
}
