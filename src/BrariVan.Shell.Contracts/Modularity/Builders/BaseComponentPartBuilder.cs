/*
 * Fluent base for component-part builders, adding region and part keys, selection, content,
 * content view and state handling on top of BaseBuilder. Each instance creates its own
 * ComponentPartBuilderImplementation, so builders share no state. The self-referencing constraint
 * on TBuilder lets the base GetBuilder cast succeed for derived builders that pass their own type.
 * Content and serializer setters are protected, so derived builders decide which of them to
 * expose.
 */
using System;
using System.Windows;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
   public abstract class BaseComponentPartBuilder<TBuilder> : BaseBuilder<TBuilder> where TBuilder : BaseComponentPartBuilder<TBuilder>
   {
      #region Construction

      protected BaseComponentPartBuilder()
         : base(new ComponentPartBuilderImplementation())
      {
      }

      #endregion

      #region Properties
      
      /// <summary>
      /// Narrower view of the object the constructor passed to the base; the cast holds because the
      /// constructor only creates a ComponentPartBuilderImplementation.
      /// </summary>
      internal new ComponentPartBuilderImplementation BuilderImplementation
      {
         get
         {
            return (ComponentPartBuilderImplementation)base.BuilderImplementation;
         }
      }

      #endregion

      #region Methods

      public ComponentPartMetadata Build()
      {
         return (ComponentPartMetadata)BuildMetadata();
      }

      public TBuilder WithRegionKey( UiKey regionKey )
      {
         BuilderImplementation.SetRegionKey(regionKey);

         return GetBuilder();
      }

      public TBuilder WithSelection( Boolean isSelected )
      {
         BuilderImplementation.SetIsSelected(isSelected);

         return GetBuilder();
      }

      public TBuilder WithPartKey( UiKey partKey )
      {
         BuilderImplementation.SetPartKey(partKey);

         return GetBuilder();
      }
      
      protected TBuilder WithContentPrerequisite( Prerequisite<IFactory<IController, Object, Object>> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

         BuilderImplementation.SetContent(prerequisite);

         return GetBuilder();
      }

      protected TBuilder WithContentViewPrerequisite( Prerequisite<FrameworkElement> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

         // A fixed FrameworkElement prerequisite is adapted into a factory that takes one Object
         // parameter, then stored through the factory overload.
         Prerequisite<IFactory<Object, FrameworkElement>> wrappedPrerequisite = new FactoryConverterPrerequisite<FrameworkElement>(prerequisite).AppendParameter<Object>();

         return WithContentViewPrerequisite(wrappedPrerequisite);
      }

      protected TBuilder WithContentViewPrerequisite( Prerequisite<IFactory<Object, FrameworkElement>> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

         BuilderImplementation.SetContentView(prerequisite);

         return GetBuilder();
      }

      /// <summary>
      /// Records a state-handler item keyed by stateKey through SetComponentStateHandler, replacing
      /// any earlier one; stateKey is not null-checked.
      /// </summary>
      protected TBuilder WithSerializer<TState>( StateKey<TState> stateKey )
      {
         BuilderImplementation.SetComponentStateHandler(stateKey);

         return GetBuilder();
      }
      #endregion
   }
}
