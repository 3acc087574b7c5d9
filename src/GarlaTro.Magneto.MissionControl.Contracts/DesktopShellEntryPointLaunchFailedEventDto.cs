/*
 * Event payload reporting that launching an application entry point instance failed, with the
 * failure message; both arguments are stored as given, null included.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellEntryPointLaunchFailedEventDto
    {
        public DesktopShellEntryPointLaunchFailedEventDto(DesktopShellApplicationEntryPointInstanceDto entryPoint, string failureMessage)
        {
            EntryPoint = entryPoint;
            FailureMessage = failureMessage;
        }

        public DesktopShellApplicationEntryPointInstanceDto EntryPoint { get; private set; }

        public string FailureMessage { get; private set; }

        public override string ToString()
        {
            return $"EntryPoint: {EntryPoint}, FailureMessage: {FailureMessage}";
        }
    }
}
