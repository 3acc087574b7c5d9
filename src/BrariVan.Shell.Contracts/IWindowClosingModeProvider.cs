/*
 * Decides whether closing a window should be redirected to its close command.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IWindowClosingModeProvider
    {
        bool ShouldRedirectClosingToCloseCommand();
    }
}
