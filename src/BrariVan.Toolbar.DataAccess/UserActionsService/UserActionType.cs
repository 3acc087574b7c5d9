namespace BrariVan.Toolbar.DataAccess.UserActionsService
{
    /// <summary>
    /// Member names are also their string forms, so renaming one changes its name.
    /// </summary>
    public enum UserActionType
    {
        SEND_LOGS,
        CLOSE_TOOLBAR,
        CLEAR_CACHES,
        CHECK_CONNECTIVITY,
        CONNECTIVITY_REPORT,

        /// <summary>
        /// What the XML reader gives an action whose type is missing.
        /// </summary>
        Unknown
    }
}
