/*
 * Maps the full application record. Each section (general, appearance, web, Java, .NET, plexus,
 * Electron, desktop shell, brand bar, image, packages, system requirements) is deserialized into
 * an internal *Impl property. The public interface getters wrap every section, so a missing one
 * gives a new empty DTO, an empty array or an empty sequence instead of null. The fallback objects
 * are built on each read, so two reads of a missing section return different instances and nothing
 * written to them is stored.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using BrariVan.Toolbar.Foundation.Json;
    using Newtonsoft.Json;

    internal sealed class ApplicationDto : IApplicationDto
    {
        [JsonProperty(PropertyName = "moreInfoUri")]
        public string MoreInfoUrl { get; set; }

        [JsonProperty(PropertyName = "useADKWrapper")]
        public bool UseADKWrapper { get; set; }

        [JsonProperty(PropertyName = "verifyChecksum")]
        public bool IsChecksumVerificationNecessary { get; set; }

        /// <summary>
        /// Converted by UnixMillisecondsDateTimeConverter; stays null when lastUpdated is absent.
        /// </summary>
        [JsonProperty(PropertyName = "lastUpdated")]
        [JsonConverter(typeof(UnixMillisecondsDateTimeConverter))]
        public DateTimeOffset? LastUpdated { get; set; }

        [JsonProperty(PropertyName = "packageLocations")]
        internal IList<PackageLocationDto> PackagesImpl { get; set; }

        [JsonProperty(PropertyName = "image")]
        internal ImageDto ImageImpl { get; set; }

        [JsonProperty(PropertyName = "appDesktopShellEntryPoint")]
        internal DesktopShellEntryPointDto DesktopShellEntryPointImpl { get; set; }

        [JsonProperty(PropertyName = "appBrandbar")]
        internal AppBrandbarDto BrandBarDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appGeneral")]
        internal AppGeneralDto GeneralDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appAppearance")]
        internal AppAppearanceDto AppearanceImpl { get; set; }

        [JsonProperty(PropertyName = "appWeb")]
        internal AppWebDto WebDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appJava")]
        internal AppJavaDto JavaDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appDotNet")]
        internal AppDotNetDto DotNetDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appPlexus")]
        internal AppInteropDto InteropDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appElectron")]
        internal AppElectronDto ElectronDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "appDesktopShellBundle")]
        internal AppDesktopShellBundleDto DesktopShellBundleDetailsImpl { get; set; }

        [JsonProperty(PropertyName = "systemRequirements")]
        internal IList<SystemRequirementDto> SystemRequirementsImpl { get; set; }

        public IAppBrandbarDto BrandBarDetails => BrandBarDetailsImpl ?? new AppBrandbarDto();

        /// <summary>
        /// ApplicationDetailsDto.ToString reads GeneralDetails.AppKey through here; the fallback
        /// AppGeneralDto for a missing appGeneral has a null key, because Required.Always applies
        /// only while deserializing.
        /// </summary>
        public IAppGeneralDto GeneralDetails => GeneralDetailsImpl ?? new AppGeneralDto();

        public IAppAppearanceDto Appearance => AppearanceImpl ?? new AppAppearanceDto();

        public IAppWebDto WebDetails => WebDetailsImpl ?? new AppWebDto();

        public IAppJavaDto JavaDetails => JavaDetailsImpl ?? new AppJavaDto();

        public IAppDotNetDto DotNetDetails => DotNetDetailsImpl ?? new AppDotNetDto();

        public IAppInteropDto InteropDetails => InteropDetailsImpl ?? new AppInteropDto();

        public IAppElectronDto ElectronDetails => ElectronDetailsImpl ?? new AppElectronDto();

        public IDesktopShellEntryPointDto DesktopShellEntryPoint => DesktopShellEntryPointImpl ?? new DesktopShellEntryPointDto();

        public IAppDesktopShellBundleDto DesktopShellBundleDetails => DesktopShellBundleDetailsImpl ?? new AppDesktopShellBundleDto();

        public IImageDto Image => ImageImpl ?? new ImageDto();

        /// <summary>
        /// Cast followed by ToArray makes a new IPackageLocationDto[] on each read, empty when
        /// packageLocations is absent.
        /// </summary>
        public IPackageLocationDto[] PackageLocations => (PackagesImpl ?? new PackageLocationDto[0]).Cast<IPackageLocationDto>().ToArray();

        /// <summary>
        /// Unlike PackageLocations, this returns the deserialized list itself, not a copy.
        /// </summary>
        public IEnumerable<ISystemRequirementDto> SystemRequirements => SystemRequirementsImpl ?? Enumerable.Empty<ISystemRequirementDto>();

        public override string ToString()
        {
            // Appearance never returns null, so a null Name prints as [Name: ] because string
            // concatenation treats null as empty.
            return "[Name: " + Appearance.Name + "]";
        }
    }
}
