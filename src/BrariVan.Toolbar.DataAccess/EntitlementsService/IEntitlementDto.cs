/*
 * A settable entitlement record: its name and alias, plus its domain's name and alias.
 */
namespace BrariVan.Toolbar.DataAccess.EntitlementsService
{
    public interface IEntitlementDto
    {
        string Alias { get; set; }
        string Name { get; set; }

        string DomainName { get; set; }
        string DomainAlias { get; set; }
    }
}
