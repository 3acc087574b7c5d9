/*
 * Event payload announcing that an application entry point instance is launching and why, using
 * the open-reason enum; arguments are stored unchecked and equality stays by reference.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellEntryPointLaunchingEventDto
    {
        public DesktopShellEntryPointLaunchingEventDto(DesktopShellApplicationEntryPointInstanceDto entryPoint, DesktopShellOpenReason reason)
        {
            EntryPoint = entryPoint;
            Reason = reason;
        }

        public DesktopShellApplicationEntryPointInstanceDto EntryPoint { get; private set; }

        public DesktopShellOpenReason Reason { get; private set; }

        public override string ToString()
        {
            return $"EntryPoint: {EntryPoint}, Reason: {Reason}";
        }
    }
}
