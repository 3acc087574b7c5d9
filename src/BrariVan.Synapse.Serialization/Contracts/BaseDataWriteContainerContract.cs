/*
 * Stub IDataWriteContainer whose explicit Add ignores all its arguments and stores nothing; it is
 * reachable only through the interface.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Container;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseDataWriteContainerContract : IDataWriteContainer
    {
        void IDataWriteContainer.Add<TU,TV>(IDataType<TU,TV> marker, TU field, TV value){            
        }
    }
}
