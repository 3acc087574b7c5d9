/*
 * Layout choice that can be remembered: saved, recent or none.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public enum LayoutChoice
    {
        Saved,
        Recent,
        None,
    }
}
