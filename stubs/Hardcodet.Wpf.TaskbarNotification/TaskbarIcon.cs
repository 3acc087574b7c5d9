// Stand-in for the Hardcodet.Wpf.TaskbarNotification library: its TaskbarIcon, in the namespace the code
// uses, is H.NotifyIcon.Wpf's tray icon, which shows the icon, tool tip and context menu in the Windows
// notification area and raises the tray's double-click and balloon events (IconSource, ToolTipText,
// ContextMenu, TrayMouseDoubleClick, TrayBalloonTipClicked, TrayBalloonTipClosed and Dispose are its own).
namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public TaskbarIcon()
        {
            // The icon is shown once it is made, as the library does: H.NotifyIcon creates it on Loaded,
            // which an icon made in code and kept out of the visual tree never gets. The efficiency mode
            // that ForceCreate turns on for the whole process by default stays off.
            ForceCreate(enablesEfficiencyMode: false);
        }
    }
}
