/*
 * Identifies an analytics event by type name and version, plus a flag for public API use. Values
 * are fixed at construction. Equality and hashing use only type and version, so ("feat_use",
 * "1.0", true) equals ("feat_use", "1.0", false).
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public class AutopushEventDescriptor
    {
        protected bool Equals(AutopushEventDescriptor other)
        {
            return string.Equals(EventType, other.EventType) && Version.Equals(other.Version);
        }

        public string EventType { get; }

        public string Version { get; }

        public bool AllowedInPublicApi { get; }

        public AutopushEventDescriptor(string eventType, string version, bool allowedInPublicApi = false)
        {
            // Type names longer than 50 characters are rejected at construction, so a 51-character
            // name throws while exactly 50 passes.
            if (eventType.Length > 50)
            {
                throw new ArgumentOutOfRangeException(string.Format("Event type length {0} out of max length 50", eventType.Length));
            }
            EventType = eventType;
            Version = version;
            AllowedInPublicApi = allowedInPublicApi;
        }

        public override string ToString()
        {
            return "Type:'"+EventType+"', Version:'"+Version+"'";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a derived descriptor never equals a base one
            // even with the same fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((AutopushEventDescriptor) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((EventType != null ? EventType.GetHashCode() : 0) * 397) ^ Version.GetHashCode();
            }
        }
    }
}
