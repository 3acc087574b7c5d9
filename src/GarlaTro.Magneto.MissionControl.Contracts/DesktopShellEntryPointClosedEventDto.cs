/*
 * Event payload naming which application entry point instance closed and why; nulls are stored
 * unchecked, equality is by reference, and ToString embeds the entry point's own text.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellEntryPointClosedEventDto
    {
        public DesktopShellEntryPointClosedEventDto(DesktopShellApplicationEntryPointInstanceDto entryPoint, DesktopShellCloseReason reason)
        {
            EntryPoint = entryPoint;
            Reason = reason;
        }

        public DesktopShellApplicationEntryPointInstanceDto EntryPoint { get; private set; }

        public DesktopShellCloseReason Reason { get; private set; }

        public override string ToString()
        {
            return $"EntryPoint: {EntryPoint}, Reason: {Reason}";
        }
    }
}
