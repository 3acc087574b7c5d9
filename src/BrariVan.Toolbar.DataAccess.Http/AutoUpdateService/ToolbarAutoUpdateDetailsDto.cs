/*
 * Holds one package's update details, filled by Newtonsoft.Json from the JSON keys named in the
 * attributes. The nested manifest is read into a concrete type and exposed through its interface.
 */
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarAutoUpdateDetailsDto : IToolbarAutoUpdateDetailsDto
  {
    private string _hash;

    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "location")]
    public string Location { get; set; }

    [JsonProperty(PropertyName = "url")]
    public string Url { get; set; }

    [JsonProperty(PropertyName = "hashAlgorithm")]
    public string HashAlgorithm { get; set; }

    [JsonProperty(PropertyName = "hash")]
    public string Hash
    {
      get => _hash;
      // Surrounding whitespace is trimmed on every set, so " ab12 " is stored as "ab12"; null
      // stays null.
      set => _hash = value?.Trim();
    }

    [JsonProperty(PropertyName = "packageSizeBytes")]
    public long PackageSizeBytes { get; set; }

    [JsonProperty(PropertyName = "version")]
    public string Version { get; set; }

    [JsonProperty(PropertyName = "customParameters")]
    public string CustomParameters { get; set; }

    [JsonProperty(PropertyName = "executableName")]
    public string ExecutableName { get; set; }

    /// <summary>
    /// Json.NET cannot create an interface, so JSON fills ManifestInternal and this getter only
    /// hands that object back.
    /// </summary>
    [JsonIgnore]
    public IToolbarComponentManifestDto Manifest => ManifestInternal;

    [JsonProperty(PropertyName = "manifest")]
    internal ToolbarComponentManifestDto ManifestInternal { get; set; }

    /// <summary>
    /// Name and Manifest are left out of this text.
    /// </summary>
    public override string ToString()
    {
      return $"Url: {Url}, " +
             $"HashAlgorithm: {HashAlgorithm}, " +
             $"Hash: {Hash}, " +
             $"PackageSizeBytes: {PackageSizeBytes}, " +
             $"Version: {Version}, " +
             $"CustomParameters: {CustomParameters}, " +
             $"ExecutableName: {ExecutableName}, " +
             $"Location: {Location}";
    }
  }
}
