/*
 * Describes one bundle: its id, its settings, and the metadata of its applications. The
 * applications are sorted by ApplicationId at construction, so the order callers pass them in does
 * not affect equality or the hash. Equality compares the bundle id and the sorted application list
 * element by element, while Settings is left out of both equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellBundleMetadataDto : IEquatable<DesktopShellBundleMetadataDto>
    {
        private readonly ToolbarApplicationBundleSettings _settings;

        public DesktopShellBundleMetadataDto(string bundleId, ToolbarApplicationBundleSettings settings, IEnumerable<DesktopShellApplicationMetadataDto> applicationsMetadata)
        {
            // settings is stored before the argument checks and is not checked itself, so null is
            // accepted.
            _settings = settings;
            
            Argument.RequireNotNullOrEmpty(bundleId, "bundleId");
            Argument.RequireNotNull(applicationsMetadata, "applicationsMetadata");

            BundleId = bundleId;
            // OrderBy is stable, so entries sharing an ApplicationId keep their input order.
            // ToArray takes a snapshot, so later changes to the source sequence do not show here.
            ApplicationsMetadata = applicationsMetadata.OrderBy(x => x.ApplicationId).ToArray();
        }

        public string BundleId { get; private set; }


        public ToolbarApplicationBundleSettings Settings => _settings;

        public DesktopShellApplicationMetadataDto[] ApplicationsMetadata { get; private set; }

        public override string ToString()
        {
            // Lists only the application ids, in sorted order, not their XML.
            return $"BundleId: {BundleId}, Applications: [{string.Join(", ", ApplicationsMetadata.Select(x => x.ApplicationId))}]";
        }

        #region Equality

        public bool Equals(DesktopShellBundleMetadataDto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // SequenceEqual calls each element's Equals, which compares both id and XML. Bundles
            // with the same ids but different XML are therefore unequal.
            return string.Equals(BundleId, other.BundleId) && ApplicationsMetadata.SequenceEqual(other.ApplicationsMetadata);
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

            return obj is DesktopShellBundleMetadataDto && Equals((DesktopShellBundleMetadataDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = BundleId.GetHashCode();
                // Folds each application hash into the bundle id hash as current*397 ^ appHash.
                // With hashes a then b the result is ((h*397)^a)*397^b, so order changes the
                // result, and the sort in the constructor keeps it stable.
                hash = ApplicationsMetadata.Aggregate(hash, (current, applicationMetadata) => current*397 ^ applicationMetadata.GetHashCode());
                return hash;
            }
        }

        public static bool operator ==(DesktopShellBundleMetadataDto left, DesktopShellBundleMetadataDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DesktopShellBundleMetadataDto left, DesktopShellBundleMetadataDto right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
