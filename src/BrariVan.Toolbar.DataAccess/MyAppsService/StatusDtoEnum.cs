/*
 * Two statuses with fixed integers 0 and 1 and no EnumMember strings.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum StatusDtoEnum
    {
        Open = 0,
        Interop = 1
    }
}
