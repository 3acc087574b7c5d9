/*
 * Request to launch an application entry point under a caller-chosen launch id; the entry point
 * must be non-null and the launch id non-empty.
 */
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellEntryPointLaunchRequestDto
    {
        public DesktopShellEntryPointLaunchRequestDto(DesktopShellApplicationEntryPointDto entryPoint, string launchId, bool launchInPreparedArea)
        {
            Argument.RequireNotNull(entryPoint, "entryPoint");
            Argument.RequireNotNullOrEmpty(launchId, "launchId");

            EntryPoint = entryPoint;
            LaunchId = launchId;
            LaunchInPreparedArea = launchInPreparedArea;
        }

        public DesktopShellApplicationEntryPointDto EntryPoint { get; }

        public string LaunchId { get; }

        public bool LaunchInPreparedArea { get; }

        public override string ToString()
        {
            // LaunchInPreparedArea is left out, so two requests differing only in that flag log
            // identically.
            return $"EntryPoint: {EntryPoint}, LaunchId: {LaunchId}";
        }
    }
}
