/*
 * Two analytics scopes; the wrapping factory uses Private by default.
 */
namespace BrariVan.Toolbar.Foundation.UI.Services.Analytic
{
    public enum AnalyticType
    {
        Public,
        Private
    }
}
