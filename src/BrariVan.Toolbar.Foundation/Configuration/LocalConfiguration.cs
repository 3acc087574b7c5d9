/*
 * Immutable holder for the toolbar's local startup settings: the version, the authentication
 * choices, the private trust store path and whether a local Chromium host is used. Everything is
 * set once by the constructor and only read afterwards, since every setter is private.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    /// <summary>
    /// The SuppressMessage attributes only silence a StyleCopPlus rule and do not change behaviour.
    /// </summary>
    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public classes should have jolly docs.")]
	public class LocalConfiguration : ILocalConfiguration
    {
        /// <summary>
        /// Only version is checked, through Argument.RequireNotNull; the other values are stored as
        /// given, so privateTrustStorePath may be null. Omitted optional parameters default to
        /// false for forceDisableAuthFallback, false for useLocalChromiumHost and an empty string
        /// for useSecondaryMsaLoginId.
        /// </summary>
        public LocalConfiguration(string version, bool useTransparentAuthentication, string privateTrustStorePath, bool useWebLoginPage, bool forceDisableAuthFallback = false, bool useLocalChromiumHost = false, string useSecondaryMsaLoginId = "")
        {
            Argument.RequireNotNull(version, "version");

            ForceDisableAuthFallback = forceDisableAuthFallback;
            UseTransparentAuthentication = useTransparentAuthentication;
            UseSecondaryMsaLoginId = useSecondaryMsaLoginId;
            UseWebLoginPage = useWebLoginPage;
            Version = version;
            PrivateTrustStorePath = privateTrustStorePath;
            UseLocalChromiumHost = useLocalChromiumHost;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
		public bool UseTransparentAuthentication
        {
            get;
            private set;
        }

        /// <summary>
        /// Empty rather than null when the constructor argument is omitted, but an explicit null
        /// argument is stored as null, so readers that test it should allow for both.
        /// </summary>
        public string UseSecondaryMsaLoginId
        {
            get;
            private set;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
        public bool UseWebLoginPage
        {
            get;
            private set;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
        public string Version
        {
            get;
            private set;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
        public string PrivateTrustStorePath
        {
            get;
            private set;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
        public bool ForceDisableAuthFallback
        {
            get;
            private set;
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2118:PublicClassesShouldHaveJollyDocs", Justification = "Public members should have jolly docs.")]
        public bool UseLocalChromiumHost
        {
            get;
            private set;
        }
    }
}
