/*
 * Event payload pairing a view instance with the reason it opened; nothing is checked, and
 * comparison is by reference.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellOpenViewEventDto
    {
        public DesktopShellOpenViewEventDto(DesktopShellViewInstanceDto view, DesktopShellOpenReason reason)
        {
            View = view;
            Reason = reason;
        }

        public DesktopShellViewInstanceDto View { get; private set; }

        public DesktopShellOpenReason Reason { get; private set; }

        public override string ToString()
        {
            return $"View: {View}, Reason: {Reason}";
        }
    }
}
