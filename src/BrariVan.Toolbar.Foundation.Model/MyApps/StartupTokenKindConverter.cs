/*
 * Maps the server's startup token kind text to StartupTokenKind. It matches "none",
 * "saml_assertion" and "signed_startup_token" regardless of case.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
	internal static class StartupTokenKindConverter
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(StartupTokenKindConverter));

		public static StartupTokenKind Convert(string startupTokenKindString)
		{
            if (string.Equals(startupTokenKindString, "none", StringComparison.InvariantCultureIgnoreCase))
            {
                return StartupTokenKind.None;
            }

			if (string.Equals(startupTokenKindString, "saml_assertion", StringComparison.InvariantCultureIgnoreCase))
			{
				return StartupTokenKind.SamlAssertion;
			}

			if (string.Equals(startupTokenKindString, "signed_startup_token", StringComparison.InvariantCultureIgnoreCase))
			{
				return StartupTokenKind.SignedStartupToken;
			}

			// Any other value, including null, is logged and treated as SamlAssertion. For
			// example, "SAML-ASSERTION" ends up here because the hyphen does not match the
			// underscore.
			Log.WarnFormat("Unexpected startup token kind {0} received from server, using {1} as default", startupTokenKindString, StartupTokenKind.SamlAssertion);
            return StartupTokenKind.SamlAssertion;
		}
	}
}
