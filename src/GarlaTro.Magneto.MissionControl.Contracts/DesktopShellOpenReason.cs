namespace GarlaTro.Magneto.MissionControl.Contracts
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no named reason.
    /// </summary>
    public enum DesktopShellOpenReason
    {
        User = 1,
        Layout = 2,
        Workspace = 3,
        // Launched into an area prepared beforehand (the application connected back).
        ReverseConnection = 4,
        // A component the application opened by itself.
        ActivationEvent = 5
    }
}
