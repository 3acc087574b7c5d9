/*
 * Authentication-upgrade dialog: callers await Completion, raise or center it, update the list of
 * waiting apps, or close it.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IUpgradeAuthenticationDialog
    {
        Task Completion { get; }
        void BringToFrontAndCenterOnActiveScreen();
        void BringToFront();
        void UpdateWaitingApps(ILaunchable[] apps);
        void Close();
    }
}
