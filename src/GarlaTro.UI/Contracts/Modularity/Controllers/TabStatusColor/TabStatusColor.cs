/*
 * Lists the colours a tab status can take; Default is zero, so an unset value reads as Default.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor
{
    public enum TabStatusColor
    {
        Default = 0, 
        StatusBlue, 
        StatusAquamarine, 
        StatusGreen, 
        StatusPurple, 
        StatusBrown, 
        StatusRed
    }
}
