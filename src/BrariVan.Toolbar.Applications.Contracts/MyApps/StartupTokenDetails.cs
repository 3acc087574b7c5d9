namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public sealed class StartupTokenDetails
    {
        public StartupTokenDetails(
            StartupTokenKind tokenKind,
            bool needSamlAssertion = true,
            bool needCtSessionCookie = true,
            bool needPlugins = true,
            bool needEntitlements = true)
        {
            this.TokenKind = tokenKind;
            // With None every Need flag stays false whatever was passed. The true defaults
            // apply only when some token kind is requested.
            if (tokenKind == StartupTokenKind.None)
            {
                return;
            }

            this.NeedSamlAssertion = needSamlAssertion;
            this.NeedCtSessionCookie = needCtSessionCookie;
            this.NeedPlugins = needPlugins;
            this.NeedEntitlements = needEntitlements;
        }

        public StartupTokenKind TokenKind { get; }
        public bool NeedSamlAssertion { get; }
        public bool NeedCtSessionCookie { get; }
        public bool NeedPlugins { get; }
        public bool NeedEntitlements { get; }
    }
}
