namespace BrariVan.Shell.Contracts.Layout.Migration {
  using Common;
  using BrariVan.Shell.Contracts.Modularity;
  using GarlaTro.Contracts.Prerequisites;

  /// <summary>
  /// A builder for the <see cref="LayoutMigrationMetadata"/> type.
  /// </summary>
  public sealed class LayoutMigrationBuilder {

    private readonly UiKey _factoryKey;

    private readonly string _portletStateHandlerName;

    private Prerequisite<IFactory<ILayoutSection, ILayoutSection>> _converterPrerequisite;

    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutMigrationBuilder"/>.
    /// </summary>
    /// <param name="portletStateHandlerName">The name of the portlet state handler.</param>
    /// <param name="factoryKey">The portlet factory key.</param>
    public LayoutMigrationBuilder(string portletStateHandlerName, UiKey factoryKey) {
      // The handler name must not be empty; the factory key is not checked.
      Guard.ArgumentIsNotEmpty(portletStateHandlerName, nameof(portletStateHandlerName));

      this._portletStateHandlerName = portletStateHandlerName;
      _factoryKey = factoryKey;
    }

    /// <summary>
    /// Sets the converter prerequisite.
    /// </summary>
    /// <param name="prerequisite">The value.</param>
    public LayoutMigrationBuilder WithConverter(Prerequisite<IFactory<ILayoutSection, ILayoutSection>> prerequisite) {
      Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

      // Calling this again replaces the earlier converter.
      _converterPrerequisite = prerequisite;
      return this;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="LayoutMigrationMetadata"/> type.
    /// </summary>
    /// <returns> An instance of the <see cref="LayoutMigrationMetadata"/> type.</returns>
    public LayoutMigrationMetadata Build() {
      // With no converter set, an identity converter is used, so sections move to the new handler
      // unchanged.
      var converterPrerequisite = _converterPrerequisite ?? new ValuePrerequisite<IFactory<ILayoutSection, ILayoutSection>>(
        new DelegateFactory<ILayoutSection, ILayoutSection>(section => section));
      return new LayoutMigrationMetadata(_factoryKey, _portletStateHandlerName, converterPrerequisite);
    }

  }

}
