/*
 * A named URL with an order value and an editable flag.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface ILocationDto
    {
        string Name { get; }
        string Url { get; }
        int Order { get; }
        bool IsEditable { get; }
    }
}
