/*
 * A Help Centre entry: an icon, its text and the asynchronous command it exposes.
 */
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre
{
    public interface IHelpCentreItemViewModel
    {
        ImageSource Icon { get; }
        string Text { get; }
        IAsyncCommand Command { get; }
    }
}
