namespace GarlaTro.Magneto.MissionControl.Contracts
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no named reason.
    /// </summary>
    public enum DesktopShellCloseReason
    {
        User = 1,
        Failure = 2,
        // Closed because its application shut down.
        ApplicationShutdownEvent = 3,
        // A component the application closed by itself.
        ActivationEvent = 4
    }
}
