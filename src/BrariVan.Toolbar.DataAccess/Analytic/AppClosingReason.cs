/*
 * Reasons the app closes, each tagged with a Description string. Some differ from the member name,
 * such as No described as Default and ToolbarClosing as ToolbarExit.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum AppClosingReason
    {
        [Description("Default")]
        No,
        [Description("ToolbarExit")]
        ToolbarClosing,
        [Description("SessionExpiration")]
        SessionExpiration,
        [Description("UserInactiviy")]
        UserInactivity,
        [Description("RemovingApp")]
        RemovingApp,
        [Description("RepairingApp")]
        RepairingApp,
        [Description("RestartApp")]
        ReStartApp
    }
}
