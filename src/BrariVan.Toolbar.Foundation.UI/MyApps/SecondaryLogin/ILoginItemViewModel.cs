using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    /// <summary>
    /// Secondary login the user can launch an app with.
    /// </summary>
    public interface ILoginItemViewModel
    {
        string Name { get; }
        /// <summary>
        /// When false, the edit command is not offered.
        /// </summary>
        bool AllowEdit { get; }

        /// <summary>
        /// Command is used to open edit dialog
        /// </summary>
        ICommand EditCommand { get; }

        /// <summary>
        /// Command is for deleting an item
        /// </summary>
        ICommand DeleteCommand { get; }

        /// <summary>
        /// Method starts the app with the current login item
        /// </summary>
        /// <param name="app"></param>
        /// <param name="launchReferrer"></param>
        /// <returns></returns>
        Task LaunchApp(IToolbarApp app, LaunchReferrer launchReferrer);
    }
}
