using System.Windows;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre
{
    /// <summary>
    /// One entry of the help centre: its icon is the application's image resource of the given
    /// key (none when the key is missing).
    /// </summary>
    public class HelpCentreItemViewModel : IHelpCentreItemViewModel
    {
        public HelpCentreItemViewModel(string iconResourceKey, string text, IAsyncCommand command)
        {
            Icon = Application.Current?.TryFindResource(iconResourceKey) as ImageSource;
            Text = text;
            Command = command;
        }

        public ImageSource Icon { get; }
        public string Text { get; }
        public IAsyncCommand Command { get; }
    }
}
