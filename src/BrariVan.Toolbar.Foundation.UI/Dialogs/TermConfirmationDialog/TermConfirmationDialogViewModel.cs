/*
 * Backs a topmost terms and conditions dialog for one application, shown in the Light theme and
 * sized to fit the work area. Accept and reject close the dialog with true and false, and the
 * close path records the outcome in IsAccepted before the result is published. SaveToDisk asks the
 * user for a file name, copies the document there and reveals the copy in Explorer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog;
using BrariVan.Toolbar.UI.Services.DialogServices;
using IFileSystem = BrariVan.Toolbar.Foundation.IO.IFileSystem;
using INonExecutableFileOpener = BrariVan.Toolbar.Foundation.Processes.INonExecutableFileOpener;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog
{
    [ManualRegistration]
    internal class TermConfirmationDialogViewModel : DialogViewModelBase, ITermConfirmationDialogViewModel
    {
        private const double DefaultWindowWidth = 1024;
        private const double DefaultWindowHeight = 750;

        private readonly IUserDialogService _userDialogService;
        private readonly IFileSystem _fileSystem;
        private readonly INonExecutableFileOpener _nonExecutableFileOpener;

        private bool _isAccepted;

        public TermConfirmationDialogViewModel(ITermDoc termDoc, IUserDialogService userDialogService, 
            IFileSystem fileSystem, INonExecutableFileOpener nonExecutableFileOpener,  string applicationName, string appInstanceId)
        {
			TermDoc = termDoc;
	        AppInstanceId = appInstanceId;
            _userDialogService = userDialogService;
            _fileSystem = fileSystem;
            _nonExecutableFileOpener = nonExecutableFileOpener;
	        ApplicationName = applicationName;
	        AcceptCommand = new ActionCommand(() => Close(true));
	        RejectCommand = new ActionCommand(() => Close(false));
            SaveToDiskCommand = new ActionCommand(SaveToDisk);
        }

        public override bool IsTopMost => true;

        public override string Title => $"{Foundation.UI.Properties.Resources.TermsAndConditions} – {ApplicationName}";
        /// <summary>
        /// Each dimension is capped by the work area; for example, a 1366 by 728 work area gives a
        /// size of 1024 by 728.
        /// </summary>
        public override Size? DefaultWindowSize => new Size(
            width: Math.Min(DefaultWindowWidth, SystemParameters.WorkArea.Width),
            height: Math.Min(DefaultWindowHeight, SystemParameters.WorkArea.Height));
        public override void Close(bool? result)
        {
            // IsAccepted is set before base.Close emits, so a CloseObservable subscriber already
            // sees the final value. A null result counts as not accepted.
            IsAccepted = result == true;
            base.Close(result);
        }

        public override Theme Theme => Theme.Light;
        public ITermDoc TermDoc {  get; }
		public string ApplicationName { get; }
        public string AppInstanceId { get; }
        public ICommand AcceptCommand { get; }
        public ICommand RejectCommand { get; }

        public ICommand SaveToDiskCommand { get; }

        public bool IsAccepted
        {
            get { return _isAccepted; }
            // Only Close changes the value, and notification fires only on a real change.
            private set
            {
                if (value == _isAccepted)
                {
                    return;
                }

                _isAccepted = value;
                OnPropertyChanged();
            }
        }

        private void SaveToDisk()
        {
            string chosenFileName;

            // The suggested name is only the file name part of DocumentPath, and nothing is copied
            // unless the name dialog returns true.
            if (_userDialogService.ChoseNewFileName(System.IO.Path.GetFileName(TermDoc.DocumentPath), out chosenFileName) == true)
            {
                // With overwrite set to true, any existing file at the chosen path is replaced.
                _fileSystem.CopyFile(TermDoc.DocumentPath, chosenFileName, overwrite: true);
                _nonExecutableFileOpener.ShowFileInExplorer(chosenFileName);
            }
        }
    }
}
