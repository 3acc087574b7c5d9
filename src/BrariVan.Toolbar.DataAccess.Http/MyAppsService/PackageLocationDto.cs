/*
 * One downloadable package location, as deserialized from JSON. The JSON binds to the raw
 * collection properties, and the interface-typed getters convert them. Each getter returns an
 * empty array for null and a new array on every read. Versions nest recursively, because each
 * version entry is itself a PackageLocationDto. Plugin metadata is read through
 * SingleOrArrayConverter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Json;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global"), SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class PackageLocationDto : IPackageLocationDto
    {
        [JsonProperty(PropertyName = "environment")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "downloadUrl")]
        public string Url { get; set; }

        /// <summary>
        /// With AliasesImpl null, the null-conditional chain yields null and ?? supplies the empty
        /// array.
        /// </summary>
        public IPackageAliasDto[] Aliases => AliasesImpl?.Cast<IPackageAliasDto>().ToArray() ?? new IPackageAliasDto[0];

        /// <summary>
        /// Nested entries can carry their own Versions, so the recursion has whatever depth the
        /// JSON gives.
        /// </summary>
        public IPackageLocationDto[] Versions => VersionsImpl?.Cast<IPackageLocationDto>().ToArray() ?? new IPackageLocationDto[0];

        /// <summary>
        /// Private, yet still bound, because Newtonsoft sets non-public properties marked with
        /// JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "versions")]
        private IList<PackageLocationDto> VersionsImpl { get; set; }

        [JsonProperty(PropertyName = "hashAlgorithm")]
        public string HashAlgorithm { get; set; }

        [JsonProperty(PropertyName = "hash")]
        public string Hash { get; set; }

        /// <summary>
        /// A long, so an absent size deserializes as 0.
        /// </summary>
        [JsonProperty(PropertyName = "contentLength")]
        public long PackageSizeBytes { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "parameters")]
        public string CustomParameters { get; set; }

        [JsonProperty(PropertyName = "entryPoint")]
        public string ExecutableName { get; set; }

        [JsonProperty(PropertyName = "metadata")]
        public string Metadata { get; set; }

        [JsonProperty(PropertyName = "packageAliasRelations")]
        public PackageAliasDto[] AliasesImpl { get; set; }

        [JsonProperty(PropertyName = "skipCommandLineParameters")]
        public bool SkipCommandLineParameters { get; set; }

        [JsonProperty(PropertyName = "pluginMetadata")]
        [JsonConverter(typeof(SingleOrArrayConverter<PluginMetadataDto>))]
        public List<PluginMetadataDto> PluginMetadataDtoImpl { get; set; }

        /// <summary>
        /// Null when the JSON has no "pluginMetadata", so the getter falls back to an empty array.
        /// </summary>
        public IPluginMetadataDto[] PluginsMetadata => PluginMetadataDtoImpl?.Cast<IPluginMetadataDto>().ToArray() ?? new IPluginMetadataDto[0];
    }
}
