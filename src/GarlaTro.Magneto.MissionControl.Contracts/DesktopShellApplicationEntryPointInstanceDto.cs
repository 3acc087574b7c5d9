/*
 * Pairs one running application instance with one running entry point instance, and can be cast
 * explicitly into the ambassador's descriptor type. One constructor builds the entry point
 * instance from raw ids; the other takes ready-made objects. Both require non-null parts. Equality
 * and hashing defer to the value equality of the two parts.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto.Ambassador.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public class DesktopShellApplicationEntryPointInstanceDto : IEquatable<DesktopShellApplicationEntryPointInstanceDto>
    {
        public DesktopShellApplicationEntryPointInstanceDto(string entryPointId, string entryPointInstanceId, DesktopShellApplicationInstanceDto application)
        {
            Argument.RequireNotNullOrEmpty(entryPointId, "entryPointId");
            Argument.RequireNotNullOrEmpty(entryPointInstanceId, "entryPointInstanceId");
            Argument.RequireNotNull(application, "application");

            // DesktopShellEntryPointInstanceDto checks both ids again itself, so the checks above
            // only fail earlier and report this constructor's parameter names.
            EntryPoint = new DesktopShellEntryPointInstanceDto(entryPointId, entryPointInstanceId);
            Application = application;
        }
        
        public DesktopShellApplicationEntryPointInstanceDto(DesktopShellApplicationInstanceDto applicationInstance, DesktopShellEntryPointInstanceDto entryPointInstance)
        {
            Argument.RequireNotNull(applicationInstance, "applicationInstance");
            Argument.RequireNotNull(entryPointInstance, "entryPointInstance");

            EntryPoint = entryPointInstance;
            Application = applicationInstance;
        }

        public DesktopShellApplicationInstanceDto Application { get; }

        public DesktopShellEntryPointInstanceDto EntryPoint { get; }

        /// <summary>
        /// Builds a new object on every read. Because that type has value equality, repeated reads
        /// still compare equal. Both instance ids are dropped, keeping only ApplicationId and
        /// EntryPointId, and its constructor throws if ApplicationId is empty.
        /// </summary>
        public DesktopShellApplicationEntryPointDto ApplicationEntryPoint => new DesktopShellApplicationEntryPointDto(Application.ApplicationId, EntryPoint.EntryPointId);

        public static explicit operator ApplicationEntryPointInstanceDescriptor(DesktopShellApplicationEntryPointInstanceDto dto)
        {
            // The entry point id is wrapped with UiKey.Create and both instance ids pass through
            // unchanged. Casting a null dto throws NullReferenceException at the first member
            // access.
            return new ApplicationEntryPointInstanceDescriptor(new GarlaTro.Magneto.Ambassador.Contracts.ApplicationInstanceDescriptor(dto.Application.ApplicationId, dto.Application.ApplicationInstanceId), new GarlaTro.Magneto.Ambassador.Contracts.EntryPointInstanceDescriptor(UiKey.Create(dto.EntryPoint.EntryPointId), dto.EntryPoint.EntryPointInstanceId));
        }

        public bool Equals(DesktopShellApplicationEntryPointInstanceDto other)
        {
            // Application compares both application ids and EntryPoint compares both entry point
            // ids, so two pairs are equal only when all four strings match.
            return other != null && other.Application.Equals(Application) && other.EntryPoint.Equals(EntryPoint);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DesktopShellApplicationEntryPointInstanceDto);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(Application, EntryPoint);
        }

        public override string ToString()
        {
            return $"EntryPoint: {EntryPoint}, Application: {Application}";
        }
    }
}
