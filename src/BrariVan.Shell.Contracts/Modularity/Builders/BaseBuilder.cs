/*
 * Generic fluent front end for describing UI metadata: each public With or Requires call checks
 * its argument, hands the value to the wrapped BaseBuilderImplementation, and returns the builder
 * typed as TBuilder so calls can be chained. All state lives in that implementation object. It is
 * fixed at construction and shared with derived builders through the internal
 * BuilderImplementation property. BuildMetadata, and the explicit IMetadataBuilder.Build that
 * forwards to it, turn the accumulated settings into a BaseUiMetadata, so configuration calls must
 * come before building.
 */
using System;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
   public abstract class BaseBuilder<TBuilder> : IMetadataBuilder
   {
      #region Fields

      private readonly BaseBuilderImplementation _builderImplementation;

      #endregion

      #region Construction

      /// <summary>
      /// Internal, so only builders in this assembly can supply an implementation; a null
      /// implementation is rejected here, which lets every other member use BuilderImplementation
      /// without checking it.
      /// </summary>
      internal BaseBuilder( BaseBuilderImplementation builderImplementation )
      {
         Guard.ArgumentIsNotNull(builderImplementation, nameof(builderImplementation));

         _builderImplementation = builderImplementation;
      }

      #endregion

      #region Properties

      internal BaseBuilderImplementation BuilderImplementation
      {
         get
         {
            return _builderImplementation;
         }
      }

      #endregion

      #region IMetadataBuilder

      /// <summary>
      /// Explicit implementation, so callers holding the interface get the base metadata type while
      /// the public surface returns the more specific BaseUiMetadata.
      /// </summary>
      BaseMetadata IMetadataBuilder.Build()
      {
         return BuildMetadata();
      }

      #endregion

      #region Methods

      public BaseUiMetadata BuildMetadata()
      {
         return BuilderImplementation.Build();
      }

      /// <summary>
      /// Requires and RequiresObservable each AND the expression into its own accumulated
      /// condition; repeated calls narrow that condition rather than replace it.
      /// </summary>
      public TBuilder Requires( BasePrerequisiteExpression expression )
      {
         Guard.ArgumentIsNotNull(expression, "expression");

         BuilderImplementation.Requires(expression);

         return GetBuilder();
      }

      public TBuilder RequiresObservable( BasePrerequisiteExpression expression )
      {
         Guard.ArgumentIsNotNull(expression, "expression");

         BuilderImplementation.RequiredObservable(expression);

         return GetBuilder();
      }

      public TBuilder WithTitle( String title )
      {
         Guard.ArgumentIsNotNull(title, "title");

         BuilderImplementation.SetTitle(title);

         return GetBuilder();
      }

      /// <summary>
      /// No range check: any Int32, including zero and negatives, is stored, and the last call
      /// wins.
      /// </summary>
      public TBuilder WithOrder( Int32 order )
      {
         BuilderImplementation.SetOrder(order);

         return GetBuilder();
      }

      /// <summary>
      /// All three WithIcon overloads end in the same single stored icon factory, so whichever is
      /// called last replaces the others.
      /// </summary>
      public TBuilder WithIcon( Object iconKey )
      {
         Guard.ArgumentIsNotNull(iconKey, "iconKey");
         
         BuilderImplementation.SetIcon(iconKey);

         return GetBuilder();
      }

      public TBuilder WithIcon( Prerequisite<System.Windows.Media.ImageSource> iconPrerequisite )
      {
         Guard.ArgumentIsNotNull(iconPrerequisite, nameof(iconPrerequisite));
         
         BuilderImplementation.SetIcon(iconPrerequisite);

         return GetBuilder();
      }

      public TBuilder WithIcon( Prerequisite<IFactory<Controllers.IController, Object, System.Windows.Media.ImageSource>> iconPrerequisite )
      {
         Guard.ArgumentIsNotNull(iconPrerequisite, nameof(iconPrerequisite));
         
         BuilderImplementation.SetIcon(iconPrerequisite);

         return GetBuilder();
      }

      public TBuilder WithPart( ComponentPartMetadata partMetadata )
      {
         Guard.ArgumentIsNotNull(partMetadata, nameof(partMetadata));

         BuilderImplementation.AddComponentPart(partMetadata);
         
         return GetBuilder();
      }

      /// <summary>
      /// Uses the not-empty guard rather than the not-null guard the other setters use.
      /// </summary>
      public TBuilder WithApplicabilityContext( String name )
      {
         Guard.ArgumentIsNotEmpty(name, "name");

         BuilderImplementation.AddApplicabilityContext(name);

         return GetBuilder();
      }

      public TBuilder WithApplicabilityContext( ApplicabilityLevel level )
      {
         BuilderImplementation.AddApplicabilityContext(level);

         return GetBuilder();
      }

      public TBuilder WithRequiredApplicabilityContext()
      {
         BuilderImplementation.AddRequiredContext();

         return GetBuilder();
      }

      /// <summary>
      /// Earlier WithApplicabilityContext calls are not removed; clearing entries are recorded
      /// after them, and calls made afterwards are recorded after the clearing entries.
      /// </summary>
      public TBuilder ClearApplicabilityContexts()
      {
         BuilderImplementation.ClearApplicabilityContexts();

         return GetBuilder();
      }

      /// <summary>
      /// TBuilder is unconstrained here, so this cast throws InvalidCastException unless the
      /// runtime object is a TBuilder or a derived class overrides this method.
      /// </summary>
      protected virtual TBuilder GetBuilder()
      {
         return (TBuilder)(Object)this;
      }

      #endregion
   }
}
