/*
 * Converts a whole metadata repository between the model aggregate and the XML root DTO, namespace
 * by namespace through NamespaceExtensions. The public methods give the direction a name, and each
 * forwards to a private overload that C# picks by the argument's static type.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Xml.MetadataRepository;
using BrariVan.Synapse.Model.Xml.Serialization;
using BrariVan.Synapse.Model.Xml.Visitors;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class MetadataRepositoryExtensions
    {
        public static MetadataRepository.MetadataRepository ConvertToDto(this IMetadataRepository metadataRepo)
        {
            return ConvertMetadataRepository(metadataRepo);
        }

        public static IMetadataRepository ConvertToModel(this MetadataRepository.MetadataRepository metadataRepo)
        {
            return ConvertMetadataRepository(metadataRepo);
        }

        private static MetadataRepository.MetadataRepository ConvertMetadataRepository(IMetadataRepository metadataRepo)
        {
            return new MetadataRepository.MetadataRepository
                        {
                            Item = new MetadataRepositoryNamespaceList
                                       {
                                           Namespace = metadataRepo.Namespaces.Select(x => x.Convert()).ToArray()
                                       }
                        };
        }

        private static IMetadataRepository ConvertMetadataRepository(MetadataRepository.MetadataRepository metadataRepo)
        {
            // Item and its Namespace array must both be present, since this reads through them
            // directly.
            return new Aggregation.MetadataRepository(metadataRepo.Item.Namespace.Select(x => x.Convert()));
        }
    }
}
