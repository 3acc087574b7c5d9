using System;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core
{
    /// <summary>
    /// Extensions for metadata and its various components
    /// </summary>
    public static class MetadataExtensions
    {
        /// <summary>
        /// Calculates the description of a metadata instance
        /// </summary>
        /// <param name="metadata">Metadata instance to explain</param>
        /// <returns>Textual description of the metadata instance</returns>
        public static string GetDescription( this PrerequisiteProviderMetadata metadata )
        {
            // Three-line text: provider name, prerequisites joined with "; ", and source location,
            // separated by the platform newline.
            string location = MetadataSourceContextReader.GetMetadataSource( metadata.Context );
            string prerequisiteString = string.Join( "; ", metadata.Prerequisites );

            return string.Format(
                "Provider name: {0}" +
                "{3}Provided prerequisites: {1}" +
                "{3}Provider location: {2}",
                metadata.PrerequisiteProviderName,
                prerequisiteString,
                location,
                Environment.NewLine );
        }
    }
}
