/*
 * Fixed text labels for cog menu entries, kept as constants so every caller sends identical
 * strings.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public static class CogMenuCategoryConstants
    {
        public const string SendLogs = "Send Logs";
        public const string Contacts = "Contacts";
        public const string SupportMaterial = "Support Material";
        public const string BringAllViewsToFront = "Bring all views to front";
        public const string ChangePassword = "Change Password";
        public const string SetSecurityQuestion = "Set security question";
        public const string Chat = "Chat";
        public const string ConnectivitySettings = "Connectivity Settings";
        public const string Restart = "Restart";
        public const string Downloads = "Downloads";
        public const string AlwaysOnTop = "Always on top";
        public const string AutostartToolbar = "Autostart Toolbar";
        /// <summary>
        /// These last three are action words rather than menu labels: one for invoking an entry and
        /// two for turning a setting on or off, such as Always on top.
        /// </summary>
        public const string InvokeActionKey = "Invoked";
        public const string EnableActionKey = "Enabled";
        public const string DisableActionKey = "Disabled";
    }
}
