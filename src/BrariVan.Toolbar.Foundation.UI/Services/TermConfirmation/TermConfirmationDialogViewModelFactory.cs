/*
 * Creates terms-confirmation dialog view models. Each one combines the per-call term document,
 * application name and instance id with three services that are injected once and shared by every
 * view model this factory creates. The factory holds no other state, so each Create call returns a
 * new, independent view model.
 */
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog;
using BrariVan.Toolbar.UI.Services.DialogServices;

namespace BrariVan.Toolbar.Foundation.UI.Services.TermConfirmation
{
    internal class TermConfirmationDialogViewModelFactory : ITermConfirmationDialogViewModelFactory
    {
        private readonly IUserDialogService _userDialogService;
        private readonly IFileSystem _fileSystem;
        private readonly INonExecutableFileOpener _nonExecutableFileOpener;

        /// <summary>
        /// None of the injected services is null-checked here.
        /// </summary>
        public TermConfirmationDialogViewModelFactory(
            IUserDialogService userDialogService, IFileSystem fileSystem, INonExecutableFileOpener nonExecutableFileOpener)
        {
            _userDialogService = userDialogService;
            _fileSystem = fileSystem;
            _nonExecutableFileOpener = nonExecutableFileOpener;
        }

        public ITermConfirmationDialogViewModel Create(ITermDoc termDoc, string applicationName, string appInstanceId)
        {
            return new TermConfirmationDialogViewModel(
                termDoc, _userDialogService, _fileSystem, _nonExecutableFileOpener, applicationName, appInstanceId);
        }
    }
}
