using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite has no cog menu, so none of its operations is offered.
    /// </summary>
    internal sealed class NoOpCogMenuOperationAvailabilityStatusProvider : ICogMenuOperationAvailabilityStatusProvider
    {
        public bool ShowResetPasswordMenuItem => false;

        public bool ShowSetSecurityQuestionsMenuItem => false;

        public bool ShowOpenSupportChatMenuItem => false;
    }
}
