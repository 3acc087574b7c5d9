/*
 * Carries one application's id together with its metadata as raw XML text, read-only from outside.
 * Equality covers both strings. The == and != operators route through that equality, so using ==
 * on two references compares values instead of identity.
 */
using System;
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellApplicationMetadataDto : IEquatable<DesktopShellApplicationMetadataDto>
    {
        public DesktopShellApplicationMetadataDto(string applicationId, string metadataXml)
        {
            Argument.RequireNotNullOrEmpty(applicationId, "applicationId");
            // Only null XML is rejected; an empty string is accepted here, unlike for the id.
            Argument.RequireNotNull(metadataXml, "metadataXml");

            ApplicationId = applicationId;
            MetadataXml = metadataXml;
        }

        public string ApplicationId { get; private set; }

        public string MetadataXml { get; private set; }

        public override string ToString()
        {
            return ApplicationId;
        }

        #region Equality

        public bool Equals(DesktopShellApplicationMetadataDto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // The same-reference shortcut skips the string comparisons.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(ApplicationId, other.ApplicationId) &&
                   string.Equals(MetadataXml, other.MetadataXml);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is DesktopShellApplicationMetadataDto && Equals((DesktopShellApplicationMetadataDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the first hash by 397 before the XOR keeps the two fields from
                // contributing symmetrically, and unchecked lets the product wrap instead of
                // throwing in a checked build. For example, hashes 2 and 5 give 2*397 = 794, then
                // 794 ^ 5 = 799.
                return ApplicationId.GetHashCode()*397 ^ MetadataXml.GetHashCode();
            }
        }

        public static bool operator ==(DesktopShellApplicationMetadataDto left, DesktopShellApplicationMetadataDto right)
        {
            // The static object.Equals returns true for two nulls and false when only one is null;
            // otherwise it calls the Equals(object) override, so this operator is never
            // re-entered.
            return Equals(left, right);
        }

        public static bool operator !=(DesktopShellApplicationMetadataDto left, DesktopShellApplicationMetadataDto right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
