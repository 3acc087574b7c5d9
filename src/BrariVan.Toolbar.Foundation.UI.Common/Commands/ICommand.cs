namespace BrariVan.Toolbar.Foundation.UI.Common.Commands
{
    /// <summary>
    /// A WPF command whose parameter has a known type.
    /// </summary>
    public interface ICommand<in T> : System.Windows.Input.ICommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);

        void RaiseCanExecuteChanged();
    }
}
