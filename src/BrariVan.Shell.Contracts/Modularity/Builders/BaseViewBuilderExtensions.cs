/*
 * Extension methods that attach a layout serializer to a view builder. Each input form ends up as
 * a single prerequisite of IComponentStateSerializer<TContent, ILayoutSection>. The delegate
 * overloads turn the delegate into a prerequisite that declares the content builder's required
 * prerequisites. The prerequisite overloads convert to the untyped IUiComponentSerializer,
 * wrapping controller-typed serializers in UiComponentSerializer<TController>. The untyped
 * overload then pairs the serializer with a layout section factory in an adapter and registers it
 * under the version 1 layout state key.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace BrariVan.Shell.Contracts.Modularity.Builders {

  public static class BaseViewBuilderExtensions {

    public static TBuilder WithLayout<TContent, TController, TContext, TBuilder>(
      this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
      Func<TContext, IUiComponentSerializer<TController>> serializerFunc) where TController : IController {
      Common.Guard.ArgumentIsNotNull(builder, nameof(builder));
      Common.Guard.ArgumentIsNotNull(serializerFunc, nameof(serializerFunc));

      // The delegate is set on the result of ContentBuilder.Clone(), not on ContentBuilder itself.
      // It receives an untyped context that it casts to TContext.
      var serializerFactoryMetadata = builder.ContentBuilder.Clone()
        .WithInstance(context => serializerFunc((TContext) context)).Build();

      var serializerFactory = serializerFactoryMetadata.PrerequisiteProviderFunc;
      // The prerequisite declares the content's RequiredPrerequisiteMetadata. Each time it
      // resolves, it calls the provider function and wraps the controller-typed result in
      // UiComponentSerializer<TController>.
      var serializerPrerequisite = new FunctionPrerequisite<IUiComponentSerializer>(
        serializerFactoryMetadata.RequiredPrerequisiteMetadata, context =>
          new UiComponentSerializer<TController>(
            (IUiComponentSerializer<TController>) serializerFactory(context)));

      return builder.WithLayout(serializerPrerequisite);
    }


    public static TBuilder WithLayout<TContent, TController, TContext, TBuilder>(
      this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
      Func<TContext, IUiComponentSerializer> serializerFunc) where TController : IController {
      Common.Guard.ArgumentIsNotNull(builder, nameof(builder));
      Common.Guard.ArgumentIsNotNull(serializerFunc, nameof(serializerFunc));

      var serializerFactoryMetadata = builder.ContentBuilder.Clone()
        .WithInstance(context => serializerFunc((TContext) context)).Build();

      var serializerFactory = serializerFactoryMetadata.PrerequisiteProviderFunc;
      // Unlike the overload above, nothing is wrapped here. If the delegate's result does not
      // implement IUiComponentSerializer, the cast throws InvalidCastException when the
      // prerequisite is resolved.
      var serializerPrerequisite = new FunctionPrerequisite<IUiComponentSerializer>(
        serializerFactoryMetadata.RequiredPrerequisiteMetadata,
        context => (IUiComponentSerializer) serializerFactory(context));

      return builder.WithLayout(serializerPrerequisite);
    }

    public static TBuilder WithLayout<TContent, TController, TContext, TBuilder, TSerializer>(
      this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder, Prerequisite<TSerializer> serializerPrerequisite)
      where TController : IController where TSerializer : IUiComponentSerializer {
      Common.Guard.ArgumentIsNotNull(builder, nameof(builder));
      Common.Guard.ArgumentIsNotNull(serializerPrerequisite, nameof(serializerPrerequisite));

      // TSerializer is constrained to IUiComponentSerializer, so the converter gets only the
      // source prerequisite and no conversion delegate.
      var converterPrerequisite =
        new ConverterPrerequisite<TSerializer, IUiComponentSerializer>(serializerPrerequisite);

      return builder.WithLayout(converterPrerequisite);
    }
    
    public static TBuilder WithLayout<TContent, TController, TContext, TBuilder>(
      this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
      Prerequisite<IUiComponentSerializer<TController>> serializerPrerequisite) where TController : IController {
      Common.Guard.ArgumentIsNotNull(builder, nameof(builder));
      Common.Guard.ArgumentIsNotNull(serializerPrerequisite, nameof(serializerPrerequisite));

      // Each resolved serializer is wrapped in UiComponentSerializer<TController>. That wrapper
      // casts the incoming IController back to TController on every load and save.
      var converterPrerequisite =
        new ConverterPrerequisite<IUiComponentSerializer<TController>, IUiComponentSerializer>(
          serializerPrerequisite, serializer => new UiComponentSerializer<TController>(serializer));

      return builder.WithLayout(converterPrerequisite);
    }

    public static TBuilder WithLayout<TContent, TController, TContext, TBuilder>(
      this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder,
      Prerequisite<IUiComponentSerializer> serializerPrerequisite) where TController : IController {
      Common.Guard.ArgumentIsNotNull(builder, nameof(builder));
      Common.Guard.ArgumentIsNotNull(serializerPrerequisite, nameof(serializerPrerequisite));

      // Zips a new unkeyed prerequisite for IFactory<ILayoutSection> with the serializer. Once
      // both resolve, they build one adapter whose continuations run on TaskScheduler.Default.
      var adapterPrerequisite =
        new Prerequisite<IFactory<ILayoutSection>>().Zip(serializerPrerequisite,
          (f, s) => new ComponentStateSerializerAdapter<TContent>(s, f, TaskScheduler
            .Default) as IComponentStateSerializer<TContent, ILayoutSection>);

      // The adapter is stored under LayoutSectionStateKeyV1, and the other WithLayout overloads in
      // this class end here.
      return builder.WithLayout(WellKnownShellContractStateKeys.LayoutSectionStateKeyV1, adapterPrerequisite);
    }

   public static TBuilder WithPreferenceButtons<TContent, TController, TContext, TBuilder>(
      this
        ViewBuilderWithContent<TContent, TController, TContext, TBuilder>
        builder) where TContent : IPreferencesTabViewModel where TController : IController {
      // The decorator factory is looked up by typeof(IPreferencesTabViewModel), the same interface
      // that TContent is constrained to.
      var decoratorFactoryPrerequisite = new KeyedPrerequisite<Type, IFactory<IUiComponent, IContentComponentPart, Task<IContentComponentPart>>>(typeof(IPreferencesTabViewModel));

      return builder.WithContentComponentPartDecorator(decoratorFactoryPrerequisite);
    }

  }

}
