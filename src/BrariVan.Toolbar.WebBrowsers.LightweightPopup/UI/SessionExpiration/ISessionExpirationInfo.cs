/*
 * Data for a session-expired display: a snapshot image, a restoring flag and a command that
 * confirms a restart.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration
{
    public interface ISessionExpirationInfo
    {
        ImageSource Snapshot { get; }
        bool IsRestoring { get; }
        ICommand ConfirmRestartCommand { get; }
    }
}
