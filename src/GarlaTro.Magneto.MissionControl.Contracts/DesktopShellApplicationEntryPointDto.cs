/*
 * Immutable pair of ids naming an entry point inside an application. Both ids must be non-empty
 * when it is built, and equality and hashing cover both fields. Two instances made from the same
 * strings are therefore equal, hash alike, and can serve as dictionary keys or set members.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellApplicationEntryPointDto : IEquatable<DesktopShellApplicationEntryPointDto>
    {
        private readonly string _applicationId;
        private readonly string _entryPointId;

        public DesktopShellApplicationEntryPointDto(string applicationId, string entryPointId)
        {
            // Null or empty ids are rejected here, so Equals and GetHashCode can dereference both
            // fields without null checks.
            Argument.RequireNotNullOrEmpty(applicationId, "applicationId");
            Argument.RequireNotNullOrEmpty(entryPointId, "entryPointId");

            _applicationId = applicationId;
            _entryPointId = entryPointId;
        }

        public string ApplicationId => _applicationId;

        public string EntryPointId => _entryPointId;

        public override string ToString()
        {
            return $"EntryPointId: {EntryPointId}, ApplicationId: {ApplicationId}";
        }

        public bool Equals(DesktopShellApplicationEntryPointDto other)
        {
            // string.Equals(string) compares ordinally and case-sensitively, so "App" and "app"
            // count as different ids.
            return other != null && other._applicationId.Equals(_applicationId) && other._entryPointId.Equals(_entryPointId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DesktopShellApplicationEntryPointDto);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(_applicationId, _entryPointId);
        }
    }
}
