/*
 * Event payload pairing a view instance with the reason it closed; it checks no arguments and,
 * lacking an equality override, compares by reference.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellCloseViewEventDto
    {
        public DesktopShellCloseViewEventDto(DesktopShellViewInstanceDto view, DesktopShellCloseReason reason)
        {
            View = view;
            Reason = reason;
        }

        public DesktopShellViewInstanceDto View { get; private set; }

        public DesktopShellCloseReason Reason { get; private set; }

        public override string ToString()
        {
            return $"View: {View}, Reason: {Reason}";
        }
    }
}
