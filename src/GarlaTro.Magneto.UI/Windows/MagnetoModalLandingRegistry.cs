/*
 * Tracks tab components as landings when cross-process tabs are enabled and builds an
 * ExternalModalSubscription for each modal one. A modal whose region parent is a known landing is
 * owned by that tab alone. Otherwise every non-modal landing present owns it, and later non-modal
 * landings join such subscriptions as they arrive. Subscriptions leave the list when their modal
 * is destroyed, and both collections share one lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
   internal class MagnetoModalLandingRegistry : BaseUiComponentHandler<IMagnetoTabComponent>
   {
      private readonly IDictionary<UiKey, IMagnetoTabComponent> _landings =
         new Dictionary<UiKey, IMagnetoTabComponent>();

      private readonly IList<ExternalModalSubscription> _modalSubscriptions = new List<ExternalModalSubscription>();
      private readonly object _landingRegistryAccess = new object();
      private readonly IWindowsApi _windowsApi;
      private readonly TaskFactory _uiTaskFactory;
   private readonly bool _crossProcessTabsEnabled;

      public MagnetoModalLandingRegistry(IWindowsApi windowsApi, TaskFactory uiTaskFactory, bool crossProcessTabsEnabled)
      {
         Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
         Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));

         _uiTaskFactory = uiTaskFactory;
      _crossProcessTabsEnabled = crossProcessTabsEnabled;
      _windowsApi = windowsApi;
      }

      /// <summary>
      /// Only freshly created components are handled here; restored ones go through
      /// HandleIsRestoredAsync whatever their IsNewComponent value.
      /// </summary>
      protected override Task HandleAsync(IUiComponentHandlerContext context, IMagnetoTabComponent controller)
      {
       if(_crossProcessTabsEnabled && context.IsNewComponent)
       {
           HandleComponent(context, controller);
       }

       return ThreadingExtensions.TrueTask;
      }

      protected override Task HandleIsRestoredAsync(IUiComponentHandlerContext context, IMagnetoTabComponent controller)
      {
         if(_crossProcessTabsEnabled)
         {
            HandleComponent(context, controller);
         }

         return ThreadingExtensions.TrueTask;
      }

      /// <summary>
      /// The component is registered as a landing before modal handling, so a modal is itself a
      /// landing, and the IsModal filters keep it out of owner lists.
      /// </summary>
      private void HandleComponent(IUiComponentHandlerContext context, IMagnetoTabComponent controller)
      {
       Add(controller);

       controller.WhenDestroyed(() =>
       {
           Remove(controller);
       });

      if(controller.IsModal)
      {
      AddModal(context.Region, controller);
      }
      }

      /// <summary>
      /// Dictionary.Add throws if the key is already registered. Each subscription whose parent key
      /// matches no landing takes a new non-modal landing as an extra owner.
      /// </summary>
      private void Add(IMagnetoTabComponent landing)
      {
         lock(_landingRegistryAccess)
         {
            _landings.Add(landing.ComponentKey, landing);
            foreach(var subscription in _modalSubscriptions)
            {
               if(GetModalParentTab(subscription.ParentComponentKey) == null && !landing.IsModal)
               {
                  subscription.AcceptNewOwner(landing);
               }
            }
         }
      }

      private void Remove(IMagnetoTabComponent landing)
      {
         lock(_landingRegistryAccess)
         {
            _landings.Remove(landing.ComponentKey);
         }
      }

      /// <summary>
      /// Owners are chosen and the subscription is listed under the lock; Subscribe and the
      /// Destroyed hook run after the lock is released.
      /// </summary>
      private void AddModal(IUiComponent parent, IMagnetoTabComponent modal)
      {
         var owners = new List<IMagnetoTabComponent>();

         ExternalModalSubscription modalSubscription;
         lock(_landingRegistryAccess)
         {
            var parentTab = GetModalParentTab(parent.ComponentKey);
            if(parentTab != null)
            {
               owners.Add(parentTab);
            }
            else
            {
               owners.AddRange(_landings.Values.Where(o => o.ComponentKey != modal.ComponentKey && !o.IsModal));
            }

            modalSubscription = new ExternalModalSubscription(parent.ComponentKey, modal, owners, _windowsApi, _uiTaskFactory);
            _modalSubscriptions.Add(modalSubscription);
         }

         modalSubscription.Subscribe();
         modalSubscription.Destroyed += ExternalModalSubscriptionOnDestroyed;
      }

      /// <summary>
      /// Expects the caller to hold _landingRegistryAccess.
      /// </summary>
      private IMagnetoTabComponent GetModalParentTab(UiKey parentKey)
      {
         if(!_landings.TryGetValue(parentKey, out var tab))
         {
            return null;
         }

         return tab;
      }

      private void ExternalModalSubscriptionOnDestroyed(object sender, System.EventArgs eventArgs)
      {
         var subscription = (ExternalModalSubscription)sender;
         subscription.Destroyed -= ExternalModalSubscriptionOnDestroyed;
         lock(_landingRegistryAccess)
         {
            _modalSubscriptions.Remove(subscription);
         }
      }
   }
}
