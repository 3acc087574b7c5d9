/*
 * Identifies one running instance of an entry point by entry point id plus instance id, both
 * required non-empty. Equality is ordinal on both strings, with a matching hash, so it can key
 * collections.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public class DesktopShellEntryPointInstanceDto : IEquatable<DesktopShellEntryPointInstanceDto>
    {
        public DesktopShellEntryPointInstanceDto(string entryPointId, string entryPointInstanceId)
        {
            Argument.RequireNotNullOrEmpty(entryPointId, "entryPointId");
            Argument.RequireNotNullOrEmpty(entryPointInstanceId, "entryPointInstanceId");

            EntryPointId = entryPointId;
            EntryPointInstanceId = entryPointInstanceId;
        }

        public string EntryPointId { get; }

        public string EntryPointInstanceId { get; }

        public bool Equals(DesktopShellEntryPointInstanceDto other)
        {
            return other != null && other.EntryPointId == EntryPointId && other.EntryPointInstanceId == EntryPointInstanceId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DesktopShellEntryPointInstanceDto);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(EntryPointId, EntryPointInstanceId);
        }

        public override string ToString()
        {
            // The text labels the instance id EntryPointLaunchId, so logs show that name rather
            // than the property name.
            return $"EntryPointId: {EntryPointId}, EntryPointLaunchId: {EntryPointInstanceId}";
        }
    }
}
