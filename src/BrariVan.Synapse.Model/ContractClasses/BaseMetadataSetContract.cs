/*
 * Implements IMetadataSet, returning null for Version, ServiceMap and MetadataRepository. Unlike
 * the other classes here, it carries no ExcludeFromCodeCoverage attribute, so coverage tools count
 * its members.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using CC = System.Diagnostics.Contracts.Contract;
    using BrariVan.Synapse.Model.Aggregation;
    internal abstract class BaseMetadataSetContract : IMetadataSet
    {
        string IMetadataSet.Version
        {
            get
            {
                return null;
            }
        }

        IServiceMap IMetadataSet.ServiceMap
        {
            get
            {
                return null;
            }
        }

        IMetadataRepository IMetadataSet.MetadataRepository
        {
            get
            {
                return null;
            }
        }
    }
}
