/*
 * Ties a modal tab component to one or more owner components so that, while the modal lives, each
 * owner is disabled, cannot be closed and is watched for activation changes. Subscribe waits on
 * the UI task factory until the modal has loaded, then binds the modal window's native owner to
 * the active primary owner and hooks every owner. Owner activation changes are marshalled back
 * onto the UI task factory, and for a remote primary owner the modal and its owned windows are
 * shown or hidden to follow that owner. When the disable subscription map empties the modal is
 * closed; when the modal is destroyed all hooks are undone and Destroyed is raised. The owner list
 * and disable map are shared state guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using GarlaTro.Magneto.UI.Menu.ViewModels;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using Window = System.Windows.Window;

namespace GarlaTro.Magneto.UI.Windows
{
   internal class ExternalModalSubscription
   {
      private readonly UiKey _parentComponentKey;
      private readonly IMagnetoTabComponent _modal;
      private readonly IList<IMagnetoTabComponent> _owners;
      private readonly IWindowsApi _windowsApi;
      private readonly TaskFactory _uiTaskFactory;
      /// <summary>
      /// Keyed by owner component key and holding what each owner's Disable call returned;
      /// OwnerDestroyed closes the modal once this map is empty.
      /// </summary>
      private readonly IDictionary<UiKey, IDisposable> _disableOwnerSubscriptions = new Dictionary<UiKey, IDisposable>();
      /// <summary>
      /// Guards _owners and _disableOwnerSubscriptions; methods ending in NoLock expect the caller
      /// to hold it already.
      /// </summary>
      private readonly object _ownersAccess = new object();

      private readonly ILoadComponentPart _modalLoadController;
      private readonly IWindow _modalWindow;
      /// <summary>
      /// Set by the modal window's Closed event; once true, activation passes return without
      /// showing or hiding anything.
      /// </summary>
      private bool _modalClosed;
      /// <summary>
      /// Becomes true the first time the modal is shown for a remote owner; until then, hiding the
      /// modal makes owners attract attention.
      /// </summary>
      private bool _everShown;

      /// <summary>
      /// Copies owners into a private list that AcceptNewOwner later grows, and throws
      /// InvalidOperationException when the modal lacks a load part or a window part. Closed is
      /// hooked at once, so a close before Subscribe is still recorded.
      /// </summary>
      public ExternalModalSubscription(UiKey parentComponentKey, IMagnetoTabComponent modal,
                                       IEnumerable<IMagnetoTabComponent> owners, IWindowsApi windowsApi,
                                       TaskFactory uiTaskFactory)
      {
         _parentComponentKey = parentComponentKey;
         _modal = modal;
         _owners = owners.ToList();
         _windowsApi = windowsApi;
         _uiTaskFactory = uiTaskFactory;

         if(!_modal.TryGetController(out ILoadComponentPart modalLoadController))
         {
            throw new InvalidOperationException("Cannot get load part from modal");
         }

         if(!_modal.TryGetController(out IWindow modalWindow))
         {
            throw new InvalidOperationException("Cannot get window part from modal");
         }

         _modalLoadController = modalLoadController;
         _modalWindow = modalWindow;

         _modalWindow.Closed += ModalWindowOnClosed;
      }

      public event EventHandler Destroyed;

      public UiKey ParentComponentKey => _parentComponentKey;

      /// <summary>
      /// The queued task is not awaited. If the modal is not loaded yet, the work moves to
      /// OnModalLoaded, which unhooks itself so HandleModal runs once.
      /// </summary>
      public void Subscribe()
      {
         _ = _uiTaskFactory.StartNew(() =>
         {
            if(_modalLoadController.IsLoaded)
            {
               HandleModal();
            }
            else
            {
               _modalLoadController.Loaded += OnModalLoaded;
            }
         });
      }

      /// <summary>
      /// Binds the native owner first, then disables each owner, blocks its closing and watches its
      /// activation under the lock, then queues an activation pass that decides whether the modal
      /// is visible.
      /// </summary>
      private void HandleModal()
      {
         SetOwner();

         lock(_ownersAccess)
         {
            foreach(var owner in _owners)
            {
               DisableOwner(owner);
               ForbidOwnerClosing(owner);
               SynchronizeWithOwnerActivation(owner);
               owner.Destroyed += OwnerDestroyed;
            }
         }

         HandleOwnerActivation();

         _modal.Destroyed += ModalDestroyed;
      }

      private void OnModalLoaded(object sender, EventArgs e)
      {
         _modalLoadController.Loaded -= OnModalLoaded;
         HandleModal();
      }

      /// <summary>
      /// Gives a late owner the same treatment as the initial owners, then re-evaluates the primary
      /// owner because the new one may be active.
      /// </summary>
      public void AcceptNewOwner(IMagnetoTabComponent owner)
      {
         lock(_ownersAccess)
         {
            _owners.Add(owner);
            DisableOwner(owner);
            ForbidOwnerClosing(owner);
            SynchronizeWithOwnerActivation(owner);
            owner.Destroyed += OwnerDestroyed;
         }

         HandleOwnerActivation();
      }

      private void ModalWindowOnClosed(object sender, EventArgs eventArgs)
      {
         _modalWindow.Closed -= ModalWindowOnClosed;
         _modalClosed = true;
      }

      /// <summary>
      /// Rebinds only when the chosen primary owner is active. With no active owner,
      /// GetPrimaryOwnerNoLock returns the first owner, which is inactive, so the current native
      /// owner is left in place.
      /// </summary>
      private void SetOwner()
      {
         lock(_ownersAccess)
         {
            var activePrimaryOwner = GetPrimaryOwnerNoLock();

            if(activePrimaryOwner != null && activePrimaryOwner.IsActive)
            {
               _windowsApi.SetOwner(_modalWindow.Handle, activePrimaryOwner.Handle);
            }
         }
      }

      private void OwnerIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
      {
         HandleOwnerActivation();
      }

      /// <summary>
      /// Does nothing once the modal is destroyed or closed, or when no owner exists. An in-process
      /// MagnetoWindow owner is left alone and a RemoteMagnetoWindow owner drives show and hide.
      /// Any other window type throws inside the queued task, so the exception does not reach the
      /// caller.
      /// </summary>
      private void HandleOwnerActivation()
      {
         _ = _uiTaskFactory.StartNew(() =>
         {
            lock(_ownersAccess)
            {
               if(_modal.IsDestroyed || _modalClosed)
               {
                  return;
               }

               var primaryOwner = GetPrimaryOwnerNoLock();

               if(primaryOwner == null)
               {
                  return;
               }

               if(primaryOwner is MagnetoWindow)
               {
                  // In proc owner should deal with showing the modal by himself (changing tab activation)
                  return;
               }

               if(primaryOwner is RemoteMagnetoWindow)
               {
                  HandleModalWithRemoteOwner(primaryOwner);
               }
               else
               {
                  throw new InvalidOperationException(
                     "Modal owned by unknown type of Window. Only MagnetoWindow and RemoteMagnetoWindow are supported.");
               }
            }
         });
      }

      /// <summary>
      /// Runs under _ownersAccess, hence the NoLock attention helpers. An active owner gets the
      /// modal bound, shown and activated together with every window it owns, and owners stop
      /// attracting attention. An inactive owner gets the native owner cleared and the whole modal
      /// tree hidden.
      /// </summary>
      private void HandleModalWithRemoteOwner(IWindow primaryOwner)
      {
         if(primaryOwner.IsActive)
         {
            Logger.Info(HasOwner ? "Activating modal with owner" : "Activating modal without owner");

            _everShown = true;

            SetOwner();

            Action<Window> windowAction =
               w =>
               {
                  if(w == null)
                  {
                     return;
                  }

                  if(!w.IsVisible)
                  {
                     w.Show();
                  }

                  if(!w.IsActive)
                  {
                     w.Activate();
                  }
               };

            var window = _modalWindow as Window;

            windowAction(window);

            // Forcibly bypass designated ownership while modal so that Alt+Tab will not work
            ForeachOwnedIWindowDepthFirst(window, windowAction);

            StopAttractingAttentionToOwnersNoLock();

            Logger.Info(HasOwner ? "Activated modal with owner" : "Activated modal without owner");
         }
         else
         {
            Logger.Info(HasOwner ? "De-activating modal with owner" : "De-activating modal without owner");
            ClearOwner();

            var window = _modalWindow as Window;

            Action<Window> windowAction =
               w =>
               {
                  if(w != null && w.IsVisible)
                  {
                     w.Hide();
                  }
               };

            windowAction(window);

            // Forcibly bypass designated ownership while modal so that Alt+Tab will not work
            ForeachOwnedIWindowDepthFirst(window, windowAction);

            // Owners flash only before the modal's first showing; later deactivations hide it
            // without drawing attention.
            if(!_everShown)
            {
               StartAttractingAttentionToOwnersNoLock();
            }

            Logger.Info(HasOwner ? "De-activated modal with owner" : "De-activated modal without owner");
         }
      }

      /// <summary>
      /// Pre-order walk: for a chain modal owns A, A owns B, the action runs on A and then on B.
      /// </summary>
      private void ForeachOwnedIWindowDepthFirst(Window parentWindow, Action<Window> doAction)
      {
         foreach(Window w in parentWindow.OwnedWindows)
         {
            doAction(w);
            ForeachOwnedIWindowDepthFirst(w, doAction);
         }
      }

      /// <summary>
      /// Owners whose window part is not remote yield null here and are skipped.
      /// </summary>
      private void StartAttractingAttentionToOwnersNoLock()
      {
         foreach(var ownerWindow in _owners.Select(GetOwnerActivationPart))
         {
            var remoteOwnerWindow = GetOwnerRemoteWindow(ownerWindow);

            remoteOwnerWindow?.StartAttractingAttention();
         }
      }

      private void StopAttractingAttentionToOwnersNoLock()
      {
         foreach(var ownerWindow in _owners.Select(GetOwnerActivationPart))
         {
            var remoteOwnerWindow = GetOwnerRemoteWindow(ownerWindow);

            remoteOwnerWindow?.StopAttractingAttention();
         }
      }

      private void ClearOwner()
      {
         _windowsApi.SetOwner(_modalWindow.Handle, IntPtr.Zero);
      }

      /// <summary>
      /// Unhooks the destroyed owner and disposes its disable subscription. With two owners, the
      /// first destruction leaves one entry and the modal stays open; the second empties the map
      /// and closes the modal.
      /// </summary>
      private void OwnerDestroyed(object sender, EventArgs e)
      {
         var owner = (IMagnetoTabComponent)sender;
         owner.Destroyed -= OwnerDestroyed;
         GetOwnerActivationPart(owner).IsActiveChanged -= OwnerIsActiveChanged;

         bool noMoreOwners;
         lock(_ownersAccess)
         {
            if(_disableOwnerSubscriptions.TryGetValue(owner.ComponentKey, out var disableOwnerSubscription))
            {
               _disableOwnerSubscriptions.Remove(owner.ComponentKey);
               disableOwnerSubscription.Dispose();
            }

            noMoreOwners = _disableOwnerSubscriptions.Count == 0;
         }

         if(noMoreOwners)
         {
            _modal.Close();
         }
      }

      /// <summary>
      /// Disposes every disable subscription from a copy of the values, unhooks each owner and
      /// allows it to close again, clears the map, then raises Destroyed outside the lock.
      /// </summary>
      private void ModalDestroyed(object sender, EventArgs arguments)
      {
         _modal.Destroyed -= ModalDestroyed;

         lock(_ownersAccess)
         {
            foreach(var disableOwnerSubscription in _disableOwnerSubscriptions.Values.ToArray())
            {
               disableOwnerSubscription.Dispose();
            }

            foreach(var owner in _owners)
            {
               owner.Destroyed -= OwnerDestroyed;
               GetOwnerActivationPart(owner).IsActiveChanged -= OwnerIsActiveChanged;
               owner.SetCanBeClosedAsync(true);
            }

            _disableOwnerSubscriptions.Clear();
         }

         this.RaiseEvent(Destroyed, EventArgs.Empty);
      }

      /// <summary>
      /// Prefers the first active owner window, else the first owner, else null when the list is
      /// empty; throws if any owner lacks a window part.
      /// </summary>
      private IWindow GetPrimaryOwnerNoLock()
      {
         var owners = _owners.Select(GetOwnerActivationPart).ToArray();

         return owners.FirstOrDefault(o => o.IsActive) ?? owners.FirstOrDefault();
      }

      private static IWindow GetOwnerActivationPart(IMagnetoTabComponent owner)
      {
         if(!owner.TryGetController(out IWindow activationComponentPart))
         {
            throw new InvalidOperationException("Cannot get window part from owner");
         }

         return activationComponentPart;
      }

      private static void ForbidOwnerClosing(IMagnetoTabComponent owner)
      {
         owner.SetCanBeClosedAsync(false);
      }

      private void DisableOwner(IMagnetoTabComponent owner)
      {
         _disableOwnerSubscriptions[owner.ComponentKey] = owner.Disable();
      }

      private void SynchronizeWithOwnerActivation(IMagnetoTabComponent owner)
      {
         GetOwnerActivationPart(owner).IsActiveChanged += OwnerIsActiveChanged;
      }

      /// <summary>
      /// False for an empty parent key or a desktop or work-area region parent; it only selects log
      /// messages.
      /// </summary>
      private bool HasOwner =>
         !ParentComponentKey.IsEmpty && ParentComponentKey != DesktopRegionBuilder.Key
                                     && ParentComponentKey != WorkAreaRegionBuilder.Key;

      private static IRemoteMagnetoWindow GetOwnerRemoteWindow(IWindow ownerWindow)
      {
         return ownerWindow as IRemoteMagnetoWindow;
      }

      private static readonly ILog Logger = LogManager.GetLogger<ExternalModalSubscription>();
   }
}
