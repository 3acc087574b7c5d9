/*
 * Fluent builders that describe a view region component and produce its ComponentMetadata.
 * ViewRegionBuilder creates one ViewBuilderImplementation and fixes the controller type. Each
 * WithContent overload adapts the content prerequisite through the SetContent extensions, then
 * returns a ViewRegionBuilderWithContent<TContent> over the same implementation, and that stage
 * adds WithLayout. The extension methods set the factory key, callback handlers and content view
 * on the shared implementation and return the caller's builder, so calls chain and Build reads
 * everything set so far.
 */
namespace GarlaTro.UI.Contracts.Modularity.Builders {
  using System.Threading.Tasks;
  using System.Windows;
  using BrariVan.Common;
  using BrariVan.Shell.Contracts.Modularity;
  using BrariVan.Shell.Contracts.Modularity.Builders;
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using BrariVan.Shell.Core.Modularity.Controllers;
  using GarlaTro.Contracts.Prerequisites;
  using GarlaTro.UI.Contracts.Layout;
  using GarlaTro.UI.Contracts.Modularity.Controllers;
  using GarlaTro.UI.Contracts.StateSerialization;

  /// <summary>
  /// Common base of both builder stages; the extension methods are constrained to it so they work
  /// before and after content is chosen.
  /// </summary>
  public class BaseViewRegionBuilder : BaseBuilder<ViewRegionBuilder> {
    internal BaseViewRegionBuilder(ViewBuilderImplementation viewBuilderImplementation) : base(viewBuilderImplementation) { }

    /// <summary>
    /// Hides the base property with a cast; the only constructor passes a ViewBuilderImplementation
    /// to the base.
    /// </summary>
    internal new ViewBuilderImplementation BuilderImplementation => (ViewBuilderImplementation)base.BuilderImplementation;

    /// <summary>
    /// Build narrows the result of BuildMetadata to the shell's ComponentMetadata type.
    /// </summary>
    public new BrariVan.Shell.Contracts.Modularity.Metadata.ComponentMetadata Build() => (BrariVan.Shell.Contracts.Modularity.Metadata.ComponentMetadata)base.BuildMetadata();
  }

  /// <summary>
  /// Adapt each supported content prerequisite shape to what the implementation's SetContent
  /// accepts, keyed on controller and parameter inputs.
  /// </summary>
  static class ViewBuilderImplementationExtensions {
    public static void SetContent<TContent>(this ViewBuilderImplementation viewBuilderImplementation, Prerequisite<TContent> contentPrerequisite) {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // Plain content is converted to object and wrapped into a factory prerequisite. It is then
      // given IController and object parameters so that it fits the same controller-and-parameter
      // call shape as the factory overloads below.
      var viewRegionPrerequisite =
        new FactoryConverterPrerequisite<object>(
          new ConverterPrerequisite<TContent, object>(contentPrerequisite));

      viewBuilderImplementation
        .SetContent(
          viewRegionPrerequisite
            .AppendParameter<IController>()
            .AppendParameter<object>());
    }

    public static void SetContent<TContent>(
      this ViewBuilderImplementation viewBuilderImplementation,
      Prerequisite<IFactory<TContent>> contentPrerequisite)
      where TContent : class {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // The wrapped factory ignores both controller and parameter and calls factory.Create() on
      // each invocation.
      var viewRegionPrerequisite =
        new ConverterPrerequisite<IFactory<TContent>, IFactory<IController, object, object>>(
          contentPrerequisite,
          factory =>
            new DelegateFactory<IController, object, object>(
              (controller, parameter) => factory.Create()));

      viewBuilderImplementation
        .SetContent(viewRegionPrerequisite);
    }

    public static void SetContent<TController, TContent>(
      this ViewBuilderImplementation viewBuilderImplementation,
      Prerequisite<IFactory<TController, TContent>> contentPrerequisite) {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // The controller argument is cast to TController before Create, so a controller of any other
      // type makes the cast throw InvalidCastException.
      var viewRegionPrerequisite =
        new ConverterPrerequisite<IFactory<TController, TContent>, IFactory<IController, object, object>>(
          contentPrerequisite,
          factory =>
            new DelegateFactory<IController, object, object>(
              (controller, parameter) => factory.Create((TController)controller)));

      viewBuilderImplementation.SetContent(viewRegionPrerequisite);
    }
  }

  public class ViewRegionBuilder : BaseViewRegionBuilder {
    /// <summary>
    /// The controller type is set to IContainerController&lt;object&gt; at construction, so it is
    /// in place whichever WithContent overload follows.
    /// </summary>
    public ViewRegionBuilder() : base(new ViewBuilderImplementation()) {
      this.BuilderImplementation.SetController(typeof(IContainerController<object>));
    }

    /// <summary>
    /// All three WithContent overloads require content that is a factory of
    /// Task&lt;IContainerRegionObserver&gt; and differ only in how that content is supplied. Each
    /// returns a new typed stage over the same implementation, so settings made earlier are kept.
    /// </summary>
    public ViewRegionBuilderWithContent<TContent> WithContent<TContent>(
      Prerequisite<TContent> contentPrerequisite)
     where TContent : IFactory<Task<IContainerRegionObserver>> {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // Overload resolution picks the plain-content SetContent extension here.
      this.BuilderImplementation.SetContent(contentPrerequisite);

      return new ViewRegionBuilderWithContent<TContent>(BuilderImplementation);
    }

    public ViewRegionBuilderWithContent<TContent> WithContent<TContent>(
      Prerequisite<IFactory<TContent>> contentPrerequisite)
     where TContent : class, IFactory<Task<IContainerRegionObserver>> {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // Picks the IFactory<TContent> extension, whose created factory ignores the controller.
      this.BuilderImplementation.SetContent(contentPrerequisite);

      return new ViewRegionBuilderWithContent<TContent>(BuilderImplementation);
    }

    public ViewRegionBuilderWithContent<TContent> WithContent<TContent>(
      Prerequisite<IFactory<IViewController, TContent>> contentPrerequisite)
     where TContent : IFactory<Task<IContainerRegionObserver>> {
      Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

      // Picks the two-type extension with TController as IViewController, so the region's
      // controller must be castable to IViewController when content is created.
      this.BuilderImplementation.SetContent(contentPrerequisite);

      return new ViewRegionBuilderWithContent<TContent>(BuilderImplementation);
    }
  }

  /// <summary>
  /// Generic over TBuilder so that each call returns the caller's own stage type, and chaining
  /// keeps access to WithLayout.
  /// </summary>
  public static class ViewRegionBuilderExtentsions {
    public static TBuilder AsFactory<TBuilder>(this TBuilder builder, UiKey factoryKey)
      where TBuilder : BaseViewRegionBuilder {
      // The key is not null-checked and goes straight to the implementation.
      builder.BuilderImplementation.SetFactoryKey(factoryKey);

      return builder;
    }

    /// <summary>
    /// Wraps a handler of a concrete type as IUiComponentHandler and forwards to the untyped
    /// overload.
    /// </summary>
    public static TBuilder WithCallbackHandler<TBuilder, THandler>(this TBuilder builder, Prerequisite<THandler> handlerPrerequisite)
      where TBuilder : BaseViewRegionBuilder
      where THandler : IUiComponentHandler {
      Guard.ArgumentIsNotNull(handlerPrerequisite, nameof(handlerPrerequisite));

      var converterPrerequisite = new ConverterPrerequisite<THandler, IUiComponentHandler>(handlerPrerequisite);

      return builder.WithCallbackHandler(converterPrerequisite);
    }

    public static TBuilder WithCallbackHandler<TBuilder>(this TBuilder builder, Prerequisite<IUiComponentHandler> handlerPrerequisite)
      where TBuilder : BaseViewRegionBuilder {
      Guard.ArgumentIsNotNull(handlerPrerequisite, nameof(handlerPrerequisite));

      builder.BuilderImplementation.AddCallbackHandler(handlerPrerequisite);

      return builder;
    }

    public static TBuilder WithContentView<TBuilder, TView>(this TBuilder builder)
      where TBuilder : BaseViewRegionBuilder
      where TView : FrameworkElement {
      // Uses a default Prerequisite<TView> when the caller supplies none.
      return builder.WithContentView<TBuilder, TView>(new Prerequisite<TView>());
    }

    public static TBuilder WithContentView<TBuilder, TView>(this TBuilder builder, Prerequisite<TView> prerequisite)
      where TBuilder : BaseViewRegionBuilder
      where TView : FrameworkElement {
      Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

      // The view prerequisite becomes a factory of TView and is widened to a factory of
      // FrameworkElement. It is then wrapped as FactoryConverterPrerequisite<object,
      // FrameworkElement> for SetContentView.
      var factoryPrerequisite =
        new ConverterPrerequisite<IFactory<TView>, IFactory<FrameworkElement>>(
          new FactoryConverterPrerequisite<TView>(prerequisite));

      builder.BuilderImplementation.SetContentView(
        new FactoryConverterPrerequisite<object, FrameworkElement>(factoryPrerequisite));

      return builder;
    }

    /// <summary>
    /// Shortcut for content that originates its own state: under
    /// WellKnownStateKeys.ContentStateContainerKeyV1 it registers a content-embedded serializer
    /// built from stateKey. Only viewBuilder is null-checked here.
    /// </summary>
    public static ViewRegionBuilderWithContent<TContent> WithLayout<TContent, TState>(
      this ViewRegionBuilderWithContent<TContent> viewBuilder,
      StateKey<TState> stateKey)
      where TContent : IStateOriginator<TState> {
      Guard.ArgumentIsNotNull(viewBuilder, nameof(viewBuilder));

      return
        viewBuilder
          .WithLayout(
            WellKnownStateKeys.ContentStateContainerKeyV1,
            new GarlaTro.UI.Contracts.Prerequisites.ContentEmbeddedStateSerializerPrerequisite<TContent, TState>(stateKey));
    }
  }

  /// <summary>
  /// Reached only through WithContent, since its constructor is internal. WithLayout exists only on
  /// this stage, so a serializer can be attached only once the content type is known.
  /// </summary>
  public sealed class ViewRegionBuilderWithContent<TContent> : BaseViewRegionBuilder {
    internal ViewRegionBuilderWithContent(ViewBuilderImplementation viewBuilderImplementation) : base(viewBuilderImplementation) { }

    public ViewRegionBuilderWithContent<TContent> WithLayout<TState>(
     StateKey<TState> stateKey,
     Prerequisite<IComponentStateSerializer<TContent, TState>> serializerPrerequisite) {
      // Stores the key and serializer on the shared implementation and returns this same instance
      // for chaining; neither argument is null-checked.
      this.BuilderImplementation.SetComponentSerializer(stateKey, serializerPrerequisite);

      return this;
    }
  }
}
