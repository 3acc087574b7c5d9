/*
 * Load states of the ribbon window, sent one-way through IWorkspaceService.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public enum RibbonWindowAvailabilityStatus
    {
        StillLoading,
        Unavailable,
        FailedToLoad,
        Available
    }
}
