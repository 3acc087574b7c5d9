/*
 * Where a log submission originated; each member has a Description attribute giving an upper-case
 * code distinct from its C# name.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    public enum LogSource
    {
        /// <summary>
        /// Unknown is the first member and so has value 0, which is the default of an unset
        /// LogSource.
        /// </summary>
        [Description("UNKNOWN")]
        Unknown,

        [Description("ERROR_DIALOG")]
        ErrorDialog,

        [Description("COG_MENU")]
        CogMenu,

        [Description("MIGRATION")]
        Migration,

        [Description("ADMIN")]
        Admin,

        [Description("ADMIN_CONNECTIVITY")]
        AdminConnectivity,

        [Description("USER_CONNECTIVITY")]
        UserConnectivity,

        [Description("APP_CRASH")]
        AppCrash,

        [Description("TOOLBAR_CRASH")]
        ToolbarCrash,

        [Description("TORCH")]
        Torch,

        [Description("CORRUPTED_LAYOUT")]
        CorruptedLayout
    }
}
