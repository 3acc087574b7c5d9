/*
 * Initializes the shell, returning its Window, and can make the main window visible.
 */
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IShellRunner
    {
        Window InitializeShell();
        void EnsureMainWindowVisible();
    }
}
