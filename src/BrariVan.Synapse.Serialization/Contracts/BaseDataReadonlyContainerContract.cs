/*
 * Stub IDataReadonlyContainer whose explicit Get returns default(TV), which is null for reference
 * types and 0 for Int32; it is reachable only through the interface.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Container;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseDataReadonlyContainerContract: IDataReadonlyContainer
    {
        TV IDataReadonlyContainer.Get<TU,TV>(IDataType<TU, TV> marker, TU field){
            return default(TV);
        }
    }
}
