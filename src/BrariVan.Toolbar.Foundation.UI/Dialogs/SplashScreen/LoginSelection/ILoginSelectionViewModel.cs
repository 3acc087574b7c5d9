/*
 * Screen for choosing a login type from LoginTypes. ResultingTask yields the chosen LoginType, and
 * a back command is also offered.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection
{
    public interface ILoginSelectionViewModel : ISplashScreenContent
    {
        Task<LoginType> ResultingTask { get; }

        LoginType[] LoginTypes { get; }

        ICommand GoBackCommand { get; }

        ICommand SetLoginTypeCommand { get; }

        string UnauthorizedAccessProhibitedMessage { get; }
    }
}
