/*
 * Opens the toolbar's installation directory in Windows Explorer. The directory comes from the
 * injected directories provider, and the path is handed to explorer as one quoted argument.
 */
using System;
using System.Diagnostics;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Model.LogViewer
{
    internal class InstallDirectoryBrowser : IInstallDirectoryBrowser
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

        public InstallDirectoryBrowser(IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            // Fails at construction on a null provider, so OpenInExplorer never needs a null
            // check.
            if (toolbarDirectoriesProvider == null) throw new ArgumentNullException("toolbarDirectoriesProvider");
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }

        public void OpenInExplorer()
        {
            // The quotes keep a path containing spaces together as one argument for explorer.
            Process.Start("explorer", "\"" + _toolbarDirectoriesProvider.InstallationDirectory + "\"");
        }
    }
}
