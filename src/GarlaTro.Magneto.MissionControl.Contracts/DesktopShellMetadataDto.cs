/*
 * Top-level metadata snapshot holding every bundle, sorted by BundleId at construction. Equality
 * compares the sorted lists element by element, and a shared Empty instance covers the case with
 * no bundles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellMetadataDto : IEquatable<DesktopShellMetadataDto>
    {
        /// <summary>
        /// Holds a zero-length array, so it hashes to 0 and equals any other instance built from no
        /// bundles.
        /// </summary>
        public static readonly DesktopShellMetadataDto Empty = new DesktopShellMetadataDto(new DesktopShellBundleMetadataDto[0]); 
        
        public DesktopShellMetadataDto(IEnumerable<DesktopShellBundleMetadataDto> bundles)
        {
            // A null bundles argument makes OrderBy throw ArgumentNullException. Sorting makes
            // equality and hashing independent of input order.
            Bundles = bundles.OrderBy(x => x.BundleId).ToArray();
        }

        public DesktopShellBundleMetadataDto[] Bundles { get; private set; }
        
        
        public override string ToString()
        {
            // Joins each bundle's own ToString with commas inside brackets.
            return $"[{string.Join(", ", Bundles.AsEnumerable())}]";
        }
        public bool Equals(DesktopShellMetadataDto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Bundles.SequenceEqual(other.Bundles);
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

            return obj is DesktopShellMetadataDto && Equals((DesktopShellMetadataDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 0;
                // Starts at 0 and folds each bundle hash as current*397 ^ bundleHash; a single
                // bundle hashing to 7 gives 0*397 ^ 7 = 7.
                hash = Bundles.Aggregate(hash, (current, applicationMetadata) => current*397 ^ applicationMetadata.GetHashCode());
                return hash;
            }
        }

        #region Operator special.

        public static bool operator ==(DesktopShellMetadataDto left, DesktopShellMetadataDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DesktopShellMetadataDto left, DesktopShellMetadataDto right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
