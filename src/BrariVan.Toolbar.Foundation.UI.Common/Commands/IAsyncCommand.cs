using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Common.Commands
{
    /// <summary>
    /// A command whose work can be awaited; Execute starts it without waiting.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);

        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<in T> : IAsyncCommand
    {
        Task ExecuteAsync(T parameter);

        bool CanExecute(T parameter);
    }
}
