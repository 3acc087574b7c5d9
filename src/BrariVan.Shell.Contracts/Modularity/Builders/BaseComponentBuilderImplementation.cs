/*
 * Extends the base implementation with component keys, a controller type and a list of callback
 * handlers. It seals CreateMetadata, so every component build appends a controller item and one
 * callback item per handler. The list then goes to the derived BuildMetadata and is wrapped in a
 * ComponentMetadata.
 */
using System;
using System.Collections.Generic;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
   internal abstract class BaseComponentBuilderImplementation : BaseBuilderImplementation
   {
      #region Fields

      private UiKey _componentKey;

      private UiKey _regionKey;

      private UiKey _factoryKey;

      private Type _controllerType;

      private List<Prerequisite<IUiComponentHandler>> _handlers;

      #endregion

      #region Construction

      protected BaseComponentBuilderImplementation()
      {
         // Fallback controller type; BaseComponentBuilder replaces it with TController when it is
         // constructed.
         _controllerType = typeof(IController);
      }

      #endregion
      
      #region Methods
      
      internal void SetController( Type controllerType )
      {
            Guard.ArgumentIsNotNull(controllerType, nameof(controllerType));

         _controllerType = controllerType;
      }

      internal void SetFactoryKey( UiKey factoryKey )
      {
         _factoryKey = factoryKey;
      }

      internal void SetRegionKey( UiKey regionKey )
      {
         _regionKey = regionKey;
      }

      internal void SetComponentKey( UiKey componentKey )
      {
         _componentKey = componentKey;
      }

      internal void AddCallbackHandler( Prerequisite<IUiComponentHandler> prerequisite )
      {
         Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
         
         // Created on first use, so null means no handlers; handlers are kept in registration
         // order, duplicates included.
         if (_handlers == null)
         {
            _handlers = new List<Prerequisite<IUiComponentHandler>>();
         }

         _handlers.Add(prerequisite);
      }

      protected sealed override BaseUiMetadata CreateMetadata( ICollection<BaseComponentItemMetadata> metadata )
      {
         // Runs after the base Build has added its items, so the controller and callback items
         // follow the parts and decorator, and the derived BuildMetadata appends last to the same
         // collection that ComponentMetadata receives.
         metadata.Add(new ControllerMetadata(_controllerType));

         if (_handlers != null)
         {
            foreach (Prerequisite<IUiComponentHandler> prerequisite in _handlers)
            {
               metadata.Add(new CallbackMetadata(prerequisite));
            }
         }

         BuildMetadata(metadata);

         return new ComponentMetadata(metadata, _regionKey, _componentKey, _factoryKey);
      }

      protected abstract void BuildMetadata( ICollection<BaseComponentItemMetadata> metadata );

      #endregion
   }
}
