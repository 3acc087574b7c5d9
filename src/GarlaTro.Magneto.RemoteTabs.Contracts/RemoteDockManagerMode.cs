/*
 * Remote dock manager modes: disabled, tabbing only, or tabbing with docking.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public enum RemoteDockManagerMode
    {
        Disabled,
        TabbingOnly,
        TabbingAndDocking,
    }
}
