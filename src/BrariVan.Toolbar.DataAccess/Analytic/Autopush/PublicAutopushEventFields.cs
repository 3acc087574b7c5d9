namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    /// <summary>
    /// Holds wire keys kept apart from AutopushEventFields. The value below is the key name, not a
    /// username.
    /// </summary>
    public static class PublicAutopushEventFields
    {
        // The username of the currently logged in user.
        public static string Username = "user";
    }
}
