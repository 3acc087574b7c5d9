/*
 * Describes the operating system by version, service pack and bitness, and builds a display name
 * from them on first access. The name is the version's enum-member text, followed by a
 * service-pack suffix when there is one and then the bitness text in parentheses. Unknown versions
 * use the runtime's own version string instead.
 */
namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    using System;
    using BrariVan.Toolbar.Foundation.Extensions;

    public sealed class OSDescription
    {
        private readonly Lazy<string> _humanReadableNameHolder;

        public OSDescription(OSVersion version, string servicePack, OSBitness bitness)
        {
            Version = version;
            ServicePack = servicePack;
            Bitness = bitness;
            // Lazy<string> in its default thread-safe mode builds the name once and returns the
            // same string afterwards.
            _humanReadableNameHolder = new Lazy<string>(BuildHumanReadableName);
        }

        public OSVersion Version { get; }

        public string ServicePack { get; }

        public OSBitness Bitness { get; }

        public string HumanReadableName
        {
            get { return _humanReadableNameHolder.Value; }
        }

        private string BuildHumanReadableName()
        {
            var osReadableName = GetOSReadableName();
            var bitnessString = Bitness.GetEnumMemberAttributeValueSafe();
            return osReadableName + " (" + bitnessString + ")";
        }

        private string GetOSReadableName()
        {
            // With no known version, the text reported by Environment.OSVersion stands in for the
            // name, and the service pack is left out.
            if (Version == OSVersion.Unknown)
            {
                return Environment.OSVersion.VersionString;
            }

            var builder = Version.GetEnumMemberAttributeValueSafe();
            // A null, empty or whitespace-only service pack adds nothing to the name.
            if (!string.IsNullOrEmpty(ServicePack) && !string.IsNullOrWhiteSpace(ServicePack))
            {
                builder += " (SP " + ServicePack + ")";
            }

            return builder;
        }
    }
}
