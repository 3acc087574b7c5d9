namespace GarlaTro.Preferences.Contracts;

using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Preferences.Contracts.Implementation;

/// <summary>
/// Type that builds instances of <see cref="PreferencePrerequisiteProvider"/> instance.
/// </summary>
public sealed class PreferenceProviderBuilder : IPrerequisiteBuilder<PreferenceProviderBuilder>
{
    /// <summary>
    /// One provider is registered for both the untyped preference key and the storage key, so it
    /// serves values and storages.
    /// </summary>
    private readonly RegistrationProviderBuilder<PreferencePrerequisiteProvider> _builder = new RegistrationProviderBuilder<PreferencePrerequisiteProvider>()
        .Handles<object>(ProviderPreferencePrerequisites.ProviderKey)
        .Handles<IPreferenceStorage>(ProviderPreferencePrerequisites.StorageProviderKey);

    /// <summary>
    /// Gets the <see cref="IPrerequisiteProviderMetadataBuilder"/> instance.
    /// </summary>
    public IPrerequisiteProviderMetadataBuilder MetadataBuilder
    {
      get { return _builder.MetadataBuilder; }
    }

    /// <summary>
    /// Specifies the serializer.
    /// </summary>
    /// <param name="prerequisite">Serializer prerequisite.</param>
    public PreferenceProviderBuilder WithSerializer(Prerequisite<ISerializer> prerequisite)
    {
      Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

      // Each With method registers an override for a constructor dependency of
      // PreferencePrerequisiteProvider.
      _builder.WithDependencyOverride(prerequisite);
      return this;
    }

    /// <summary>
    /// Specify the remote preference service.
    /// </summary>
    /// <param name="prerequisite">Preference service prerequisite.</param>
    public PreferenceProviderBuilder WithPreferenceService(Prerequisite<IPreferenceService> prerequisite)
    {
      Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

      _builder.WithDependencyOverride(prerequisite);
      return this;
    }

    /// <summary>
    /// Specify the application unique key.
    /// </summary>
    /// <param name="prerequisite">Application unique key prerequisite.</param>
    public PreferenceProviderBuilder WithApplicationIdentifier(Prerequisite<string> prerequisite)
    {
      Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

      // The identifier becomes the path prefix for non-public keys, so it separates applications'
      // preferences.
      _builder.WithDependencyOverride(prerequisite);
      return this;
    }

    /// <summary>
    /// Gets the builder.
    /// </summary>
    public PreferenceProviderBuilder GetBuilder()
    {
      // Returns itself to satisfy IPrerequisiteBuilder's fluent contract.
      return this;
    }

    /// <summary>
    /// Builds the metadata instance.
    /// </summary>
    public BaseMetadata Build()
    {
      // Overrides not set here are left to the framework's default resolution.
      return _builder.Build();
    }
}
