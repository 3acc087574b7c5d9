/*
 * Where a search started: the panel or the online embedded market.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum SearchReferrer
    {
        Panel,
        EmbeddedAppMarketOnline
    }
}
