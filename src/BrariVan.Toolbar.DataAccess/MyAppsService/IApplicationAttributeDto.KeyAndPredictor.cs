/*
 * One part of the partial attribute interface, adding a string Key and a double Predictor.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public partial interface IApplicationAttributeDto
    {
        string Key { get; }
        double Predictor { get; }
    }
}
