/*
 * Stages of a step's progress, numbered from 1, so 0 matches no member.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public enum DesktopShellProgressKind
    {
        StepStarted = 1,
        StepUpdated = 2,
        StepFinished = 3
    }
}
