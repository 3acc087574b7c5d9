/*
 * Two entitlement domain names, each paired with the one permission string declared just below it.
 */
namespace BrariVan.Toolbar.DataAccess.EntitlementsService
{
    public static class WellKnownEntitlements
    {
        public const string AppMarketDomain = "AppMarket";
        public const string MultiMachinePermission = "am_use_multi_machine_interop";

        public const string ToolbarDomain = "Toolbar";
        public const string MasPermission = "tb_sguser_execute"; 
    }
}
