/*
 * Holds every setting a fluent builder collects and turns them into a BaseUiMetadata. Most setters
 * only record a value and replace the previous one, while prerequisite expressions are combined
 * with &, and parts and applicability contexts accumulate. Build converts each field that was set
 * into a metadata item in a fixed order. It then calls the derived class's CreateMetadata while
 * the collected applicability contexts are made current by a MetadataContextScope. Fields left at
 * their defaults add no item, so an untouched builder hands CreateMetadata an empty list.
 */
using System;
using System.Collections.Generic;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
   internal abstract class BaseBuilderImplementation
   {
      #region Fields

      /// <summary>
      /// Applicability changes are pushed rather than applied, so the stack keeps every add, remove
      /// and clear in the order made; nothing is ever popped.
      /// </summary>
      private readonly Stack<BaseMetadataContext> _metadataContexts;

      /// <summary>
      /// Nullable so that an explicit 0 is told apart from never set; only a set value produces an
      /// OrderMetadata in Build.
      /// </summary>
      private Int32? _order;

      /// <summary>
      /// Nullable for the same reason: an explicit false still yields a SelectionMetadata, while
      /// never set yields none.
      /// </summary>
      private Boolean? _isSelected;

      private String _title;

      private Type _parameterType;

      /// <summary>
      /// Both expressions start as TruePrerequisite.Value and are narrowed with &amp;; Build
      /// compares them with that value to decide whether a permission item is needed.
      /// </summary>
      private BasePrerequisiteExpression _requiredPrerequisiteExpression;

      private BasePrerequisiteExpression _observablePrerequisiteExpression;

      private Prerequisite<IFactory<Controllers.IController, Object, Object>> _tooltipPrerequisite;

      private Prerequisite<IFactory<Controllers.IController, Object, System.Windows.Media.ImageSource>> _iconPrerequisite;

      /// <summary>
      /// Created on the first AddComponentPart, so null means no parts; duplicates and call order
      /// are kept.
      /// </summary>
      private List<ComponentPartMetadata> _parts;

      private BaseLeafMetadata _serializerMetadata;

      private BaseLeafMetadata _stateHandlerMetadata;

      private ContentComponentPartDecoratorMetadata _contentComponentPartDecoratorMetadata;

      #endregion

      #region Construction

      internal BaseBuilderImplementation()
      {
         _requiredPrerequisiteExpression = TruePrerequisite.Value;
         _observablePrerequisiteExpression = TruePrerequisite.Value;

         _metadataContexts = new Stack<BaseMetadataContext>();
      }

      #endregion
      
      #region Methods

      internal BaseUiMetadata Build()
      {
         var metadata = new List<BaseComponentItemMetadata>();

         // If either condition differs from its initial value, a single
         // PermissionComponentMetadata carrying both conditions is added, even when only one was
         // narrowed.
         if ((_requiredPrerequisiteExpression != TruePrerequisite.Value) || (_observablePrerequisiteExpression != TruePrerequisite.Value))
         {
            metadata.Add(new PermissionComponentMetadata(_requiredPrerequisiteExpression, _observablePrerequisiteExpression));
         }

         if (_order.HasValue)
         {
            metadata.Add(new OrderMetadata(_order.GetValueOrDefault()));
         }

         if (_title != null)
         {
            metadata.Add(new TitleMetadata(_title));
         }

         if (_parameterType != null)
         {
            metadata.Add(new ParameterTypeMetadata(_parameterType));
         }

         if (_iconPrerequisite != null)
         {
            metadata.Add(new IconMetadata(_iconPrerequisite));
         }

         if (_tooltipPrerequisite != null)
         {
            metadata.Add(new ToolTipMetadata(_tooltipPrerequisite));
         }

         if (_isSelected.HasValue)
         {
            metadata.Add(new SelectionMetadata(_isSelected.GetValueOrDefault()));
         }

         if (_serializerMetadata != null)
         {
            metadata.Add(_serializerMetadata);
         }

         if (_stateHandlerMetadata != null)
         {
            metadata.Add(_stateHandlerMetadata);
         }

         // Parts follow the single-valued items and the decorator comes last, the order a derived
         // CreateMetadata sees; e.g. with only WithOrder(5) and WithTitle("A") called, the list is
         // [OrderMetadata(5), TitleMetadata("A")].
         if (_parts != null)
         {
            metadata.AddRange(_parts);
         }

         if (_contentComponentPartDecoratorMetadata != null)
         {
            metadata.Add(_contentComponentPartDecoratorMetadata);
         }

         // Enumerating a Stack yields the most recently pushed context first, so the composite
         // receives contexts newest to oldest; the using block disposes the scope once
         // CreateMetadata returns or throws.
         using (new MetadataContextScope(new CompositeMetadataContext(_metadataContexts)))
         {
            return CreateMetadata(metadata);
         }
      }

      protected abstract BaseUiMetadata CreateMetadata(ICollection<BaseComponentItemMetadata> metadata);

      internal void SetOrder( Int32 order )
      {
         _order = order;
      }

      internal void SetTitle( String title )
      {
         Guard.ArgumentIsNotNull(title, "title");

         _title = title;
      }

      internal void SetIsSelected( Boolean isSelected )
      {
         _isSelected = isSelected;
      }

      internal void SetParameterType( Type parameterType )
      {
         Guard.ArgumentIsNotNull(parameterType, nameof(parameterType));

         _parameterType = parameterType;
      }

      internal void Requires( BasePrerequisiteExpression expression )
      {
         Guard.ArgumentIsNotNull(expression, nameof(expression));
         
         // Uses the expression type's & operator: Requires(a) then Requires(b) leaves
         // TruePrerequisite.Value & a & b.
         _requiredPrerequisiteExpression &= expression;
      }

      internal void RequiredObservable( BasePrerequisiteExpression expression )
      {
         Guard.ArgumentIsNotNull(expression, nameof(expression));
         
         _observablePrerequisiteExpression &= expression;
      }

      internal void SetIcon( Object iconKey )
      {
         Guard.ArgumentIsNotNull(iconKey, nameof(iconKey));

         // A bare key is wrapped in IconPrerequisite, turned into a factory, and given IController
         // and Object parameters so it has the same factory shape as the third overload.
         _iconPrerequisite = new FactoryConverterPrerequisite<System.Windows.Media.ImageSource>(new IconPrerequisite(iconKey)).AppendParameter<Controllers.IController>().AppendParameter<Object>();
      }

      internal void SetIcon( Prerequisite<System.Windows.Media.ImageSource> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
          
         // Same wrapping as the key overload, starting from an image prerequisite instead of a
         // key.
         _iconPrerequisite = new FactoryConverterPrerequisite<System.Windows.Media.ImageSource>(prerequisite).AppendParameter<Controllers.IController>().AppendParameter<Object>();
      }

      internal void SetIcon( Prerequisite<IFactory<Controllers.IController, Object, System.Windows.Media.ImageSource>> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
          
         _iconPrerequisite = prerequisite;
      }

      internal void SetToolTip( Prerequisite<IFactory<Controllers.IController, Object, Object>> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
         
         _tooltipPrerequisite = prerequisite;
      }

      internal void SetComponentSerializer<TContent, TState>( StateKey<TState> stateKey, Prerequisite<IComponentStateSerializer<TContent, TState>> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

         _serializerMetadata = new ComponentSerializerMetadata<TContent, TState>(stateKey, prerequisite);
      }

      internal void SetComponentSerializer<TSerializer, TContent, TState>( StateKey<TState> stateKey, Prerequisite<TSerializer> prerequisite ) where TSerializer : IComponentStateSerializer<TContent, TState>
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

         _serializerMetadata = new ComponentSerializerMetadata<TSerializer, TContent, TState>(stateKey, prerequisite);
      }

      internal void SetComponentStateHandler<TState>( StateKey<TState> stateKey )
      {
         _stateHandlerMetadata = new StateHandlerComponentMetadata<TState>(stateKey);
      }

      internal void SetContentComponentPartDecorator( Prerequisite<IFactory<Core.Modularity.IUiComponent, IContentComponentPart, System.Threading.Tasks.Task<IContentComponentPart>>> contentComponentPartDecoratorFactoryPrerequisite )
      {
         _contentComponentPartDecoratorMetadata = new ContentComponentPartDecoratorMetadata(contentComponentPartDecoratorFactoryPrerequisite);
      }

      /// <summary>
      /// No null check here; WithPart guards before calling, and duplicates are appended.
      /// </summary>
      internal void AddComponentPart( ComponentPartMetadata partMetadata )
      {
         if (_parts == null)
         {
            _parts = new List<ComponentPartMetadata>();
         }

         _parts.Add(partMetadata);
      }

      internal void AddRequiredContext()
      {
         var context = new RequiredApplicabilityContext(true);

         _metadataContexts.Push(context);
      }

      /// <summary>
      /// Pushes the negated form instead of popping what AddRequiredContext pushed, so both entries
      /// stay on the stack.
      /// </summary>
      internal void RemoveRequiredContext()
      {
         var context = new RequiredApplicabilityContext(false);

         _metadataContexts.Push(context);
      }

      internal void AddApplicabilityContext( ApplicabilityLevel level )
      {
         var context = new ScopeApplicabilityContext(level, true);

         _metadataContexts.Push(context);
      }

      internal void AddApplicabilityContext( String name )
      {
         var metaData = new NamedApplicabilityContext(name, true);

         _metadataContexts.Push(metaData);
      }
        
      internal void RemoveApplicabilityContext( String name )
      {
         var metaData = new NamedApplicabilityContext(name, false);

         _metadataContexts.Push(metaData);
      }
        
      internal void ClearApplicabilityContexts()
      {
         // Clearing is expressed as three pushed entries: remove all named contexts, a negated
         // scope context at ApplicabilityLevel.None, and a negated required context. Together they
         // cover each kind of context the add methods push.
         BaseApplicabilityContext context = NamedApplicabilityContext.CreateRemoveAll();

         _metadataContexts.Push(context);

         context = new ScopeApplicabilityContext(ApplicabilityLevel.None, false);

         _metadataContexts.Push(context);

         RemoveRequiredContext();
      }

      #endregion
   }
}
