/*
 * A disposable, notifying status element with settable visibility, an ordering index, and commands
 * to hide or show it.
 */
using System.Windows.Input;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public interface IStatusElementViewModel : IDisposableNotificationModel
    {
        bool IsVisible { get; set; }

        long PositionIndex { get; }

        ICommand HideElementCommand { get; }

        ICommand ShowElementCommand { get; }
    }
}
