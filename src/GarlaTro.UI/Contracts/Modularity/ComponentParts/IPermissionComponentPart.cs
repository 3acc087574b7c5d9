/*
 * A settable flag telling whether the component is permitted.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
    public interface IPermissionComponentPart
    {
        bool IsPermitted { get; set; }
    }
}
