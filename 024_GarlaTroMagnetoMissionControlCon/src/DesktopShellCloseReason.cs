namespace GarlaTro.Magneto.MissionControl.Contracts
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no named reason.
    /// </summary>
    public enum DesktopShellCloseReason
    {
        User = 1,
        Failure = 2
    }
}
