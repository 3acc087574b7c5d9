/*
 * Component-level layer over BaseBuilder that adds region, component and factory keys, callback
 * handlers and a controller type to the shared implementation. The controller type comes from
 * TController and is recorded once in the constructor, and Build returns the result typed as
 * ComponentMetadata.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
   public abstract class BaseComponentBuilder<TController, TBuilder> : BaseBuilder<TBuilder> where TController : IController
   {
      #region Construction

      /// <summary>
      /// Overwrites the implementation's default of typeof(IController) with TController before any
      /// fluent call runs.
      /// </summary>
      internal BaseComponentBuilder( BaseComponentBuilderImplementation builderImplementation )
         : base(builderImplementation)
      {
         builderImplementation.SetController(typeof(TController));
      }

      #endregion

      #region Properties

      /// <summary>
      /// Hides the base property with a narrower type; the cast holds because the constructor only
      /// accepts a BaseComponentBuilderImplementation.
      /// </summary>
      internal new BaseComponentBuilderImplementation BuilderImplementation
      {
         get
         {
            return (BaseComponentBuilderImplementation)base.BuilderImplementation;
         }
      }

      #endregion

      #region Methods

      /// <summary>
      /// The cast holds because the sealed CreateMetadata of BaseComponentBuilderImplementation
      /// always returns a new ComponentMetadata.
      /// </summary>
      public ComponentMetadata Build()
      {
         return (ComponentMetadata)BuildMetadata();
      }

      /// <summary>
      /// Keys are not null-checked; whatever is stored, null included, is passed to
      /// ComponentMetadata at build time.
      /// </summary>
      public TBuilder AsFactory( UiKey factoryKey )
      {
         BuilderImplementation.SetFactoryKey(factoryKey);

         return GetBuilder();
      }

      public TBuilder WithRegion( UiKey regionKey )
      {
         BuilderImplementation.SetRegionKey(regionKey);

         return GetBuilder();
      }

      public TBuilder WithComponentKey( UiKey componentKey )
      {
         BuilderImplementation.SetComponentKey(componentKey);

         return GetBuilder();
      }

      public TBuilder WithCallbackHandler<THandler>( Prerequisite<THandler> handlerPrerequisite ) where THandler : IUiComponentHandler
      {
         Guard.ArgumentIsNotNull(handlerPrerequisite, nameof(handlerPrerequisite));
            // Wraps the typed handler prerequisite in a converter to IUiComponentHandler and
            // passes it to the non-generic overload, so both share one path.
            Prerequisite<IUiComponentHandler> prerequisite = new ConverterPrerequisite<THandler, IUiComponentHandler>(handlerPrerequisite);

            return WithCallbackHandler(prerequisite);
      }

      public TBuilder WithCallbackHandler( Prerequisite<IUiComponentHandler> handlerPrerequisite )
      {
         Guard.ArgumentIsNotNull(handlerPrerequisite, nameof(handlerPrerequisite));
         
         BuilderImplementation.AddCallbackHandler(handlerPrerequisite);

         return GetBuilder();
      }

      #endregion
   }
}
