/*
 * Exposes a process's exit code as a task to await.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebApps
{
    public interface IProcessExitWatcher
    {
        Task<int> ExitCode { get; }
    }
}
