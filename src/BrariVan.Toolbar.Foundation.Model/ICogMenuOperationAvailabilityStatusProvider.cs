namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// Which cog-menu operations this client offers; the Plexus UI feedback service reports them.
    /// </summary>
    public interface ICogMenuOperationAvailabilityStatusProvider
    {
        bool ShowResetPasswordMenuItem { get; }

        bool ShowSetSecurityQuestionsMenuItem { get; }

        bool ShowOpenSupportChatMenuItem { get; }
    }
}
