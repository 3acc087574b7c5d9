/*
 * Builds the view models for workspace dialogs: shutdown, layout switch, rename, save-as, delete,
 * revert, window and tab close, and share errors. Each method assembles fixed message text, an
 * ordered list of FlyoutAction buttons mapped to FlyoutResult or WorkspaceFlyoutResult values, and
 * an icon. Where applications are affected, it also adds a FlyoutConfirmationsVm listing the
 * AreaBeforeCloseResult entries. Each confirmations view model receives the shared UI repository.
 * The titles registry is used only to validate names in the window save-as model. Icons are read
 * from the running WPF application's resources, so the methods need Application.Current and those
 * resource keys present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shapes;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Modularity;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class WorkspaceFlyoutViewModelFactory : IWorkspaceFlyoutViewModelFactory
    {
        private readonly IUiRepository _uiRepository;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceFlyoutViewModelFactory>();

        /// <summary>
        /// Guard rejects null arguments before any field is assigned, so a half-built factory is
        /// never returned.
        /// </summary>
        public WorkspaceFlyoutViewModelFactory(IUiRepository uiRepository, TaskFactory uiTaskFactory, IWindowsTitleRegistry windowsTitleRegistry)
        {
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(windowsTitleRegistry, nameof(windowsTitleRegistry));
            _uiRepository = uiRepository;
            _windowsTitleRegistry = windowsTitleRegistry;
        }


        /// <summary>
        /// Picks at most one content block. An empty layout always gets SaveEmptyLayoutFlyoutVm,
        /// even when confirmations exist. Otherwise a non-empty confirmation list gets a
        /// confirmations view, and with neither the content stays null.
        /// </summary>
        public ICloseLayoutFlyoutVm CreateCloseLayoutViewModel(string layoutName, Func<string, bool> validateNameFunc, IEnumerable<AreaBeforeCloseResult> confirmations,
            bool isEmptyLayout, DontAskExitChoice dontAskChoice)
        {
            // Materializes the sequence once, because it is tested with Any, counted with Length
            // and passed on. A null sequence throws ArgumentNullException from ToArray.
            var confirmationResults = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();
            var message = "You are about to shut down Autobahn and close all active applications. How do you want to proceed?";

            IFlyoutContent flyoutContent = null;
            if (isEmptyLayout)
            {
                flyoutContent = new SaveEmptyLayoutFlyoutVm();
            }
            else if (confirmationResults.Any())
            {
                var appOpeningMessage =
                    $"Closing Autobahn will affect {Pluralize("application", confirmationResults.Length)}:";
                flyoutContent = new FlyoutConfirmationsVm(confirmationResults, appOpeningMessage, _uiRepository);
            }

            return new CloseLayoutFlyoutVm("Shut down Autobahn", layoutName, message,
                validateNameFunc, "Exit without saving layout", "Save current layout & exit", "Shutdown Autobahn", flyoutContent,
                isEmptyLayout, dontAskChoice);
        }

        /// <summary>
        /// Works like the shutdown dialog but has no empty-layout case. Content is null when
        /// nothing is affected.
        /// </summary>
        public ISwitchLayoutFlyoutVm CreateSwitchLayoutViewModel(string layoutName, Func<string, bool> validateNameFunc, IEnumerable<AreaBeforeCloseResult> confirmations, string title)
        {
            var confirmationResults = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();
            var description = "You are about to switch to another layout. Would you like to save your current views before switching?";

            IFlyoutContent flyoutContent = null;
            if (confirmationResults.Any())
            {
                var appOpeningMessage = $"Switching layout will affect {Pluralize("application", confirmationResults.Length)}:";
                flyoutContent = new FlyoutConfirmationsVm(confirmationResults, appOpeningMessage, _uiRepository);
            }

            return new SwitchLayoutFlyoutVm(title, layoutName, description,
                validateNameFunc, "Don't Save", "Save & Switch", flyoutContent);
        }

        /// <summary>
        /// Wraps the caller's view model as content under its own title, with the help icon and a
        /// fixed width.
        /// </summary>
        public IFlyoutViewModel CreateExitWorkspaceChangeLayoutNameFlyout(IChangeLayoutNameFlyout changeLayoutNameFlyout)
        {
            return new FlyoutViewModel(changeLayoutNameFlyout.FlyoutTitle, ActionContextHelpIcon,
                changeLayoutNameFlyout, 595);
        }

        public IFlyoutViewModel CreateLayoutRemoveFlyout(string layoutName)
        {
            var message = "Would you like to delete this layout?";

            var description =
                $"After deleting all the views of the layout {layoutName} will be removed as well.";

            var icon = ActionContextHelpIcon;

            // Callers detect deletion by receiving WorkspaceFlyoutResult.Delete; the other button
            // returns the shared Cancel result.
            var actions = new List<FlyoutAction>
            {
                new FlyoutAction("Delete", WorkspaceFlyoutResult.Delete, isPrimary: true),
                new FlyoutAction("Don't delete", FlyoutResult.Cancel, isCancel: true)
            };

            return new FlyoutViewModel(message, description, icon, actions);
        }

        public IFlyoutViewModel CreateLayoutRenameFlyout(ILayoutRenameFlyoutVm layoutRenameViewModel)
        {
            // Rename and save-as share the same 450 width.
            return new FlyoutViewModel(layoutRenameViewModel.FlyoutTitle, ActionContextHelpIcon,
                layoutRenameViewModel, 450);
        }

        public IFlyoutViewModel CreateLayoutSaveAsFlyout(ILayoutRenameFlyoutVm layoutSaveAsViewModel)
        {
            return new FlyoutViewModel(layoutSaveAsViewModel.FlyoutTitle, ActionContextHelpIcon,
                layoutSaveAsViewModel, 450);
        }

        /// <summary>
        /// Choosing Reload yields FlyoutResult.Close rather than a workspace-specific result, so
        /// callers must test for Close.
        /// </summary>
        public IFlyoutViewModel CreateWorkspaceRevertFlyout(IEnumerable<AreaBeforeCloseResult> confirmations)
        {
            var confirmationsArray = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();
            var description = "Would you like to load your previously saved Layout?";
            var details = "All unsaved layout and content changes will be lost.";
            var icon = ActionWarningTriangleIcon;

            var actions = new List<FlyoutAction>
            {
                new FlyoutAction("Cancel", FlyoutResult.Cancel, isCancel: true),
                new FlyoutAction("Reload", FlyoutResult.Close, isPrimary: true)
            };

            // The confirmations list is shown without a header message, and it is omitted entirely
            // when nothing is affected.
            var content = confirmationsArray.Any() ? new FlyoutConfirmationsVm(confirmationsArray, null,_uiRepository) : null;

            return new FlyoutViewModel(description, details, icon, actions, content, 460);
        }

        public IFlyoutViewModel CreateCollectingChangesOnSaveFlyout()
        {
            return new FlyoutViewModel("Collecting changes...", ActionContextHelpIcon,
                new FlyoutPreloaderViewModel());
        }

        /// <summary>
        /// Unlike the other builders, this one always creates a confirmations view model, even from
        /// an empty array, which then gets a null header.
        /// </summary>
        public FlyoutContentModel CreateMultiWindowCloseFlyoutContent(AreaBeforeCloseResult[] confirmations, bool needToAskUser, string title)
        {
            // The question postfix is appended only when no applications are affected, so the
            // affected-applications list follows the bare sentence otherwise.
            var message = AppendHowDoYouWantToProceedPostfix("You are about to close all active applications.", confirmations.Length);
            var appOpeningMessage =
                confirmations.Any() ? $"This affects {Pluralize("application", confirmations.Length)}:" : null;

            // Button set depends on both flags; see the helper below for the four combinations.
            var actions = BuildWindowsCloseDialogActionsList(confirmations.Any(), needToAskUser);
           
            return new FlyoutContentModel($"Closing all applications of {title}", message,
                actions, new FlyoutConfirmationsVm(confirmations, appOpeningMessage, _uiRepository));
        }

        public IFlyoutGenericContentModel CreateWindowCloseFlyoutContent(IWindowSaveAsFlyoutVm saveAsModel)
        {
            return new FlyoutGenericContentModel("Do you want to save this view?", saveAsModel);
        }

        /// <summary>
        /// With no confirmations the header is an empty string and the confirmations view is null.
        /// The name validator captures windowId so each proposed title is checked against that
        /// window in the registry.
        /// </summary>
        public IWindowSaveAsFlyoutVm BuildSaveAsViewModel(AreaBeforeCloseResult[] confirmations, UiKey windowId, string title)
        {
            var appOpeningMessage = string.Empty;
            IFlyoutConfirmationsVm confirmationsVm = null;
            if (confirmations.Length != 0)
            {
                appOpeningMessage = $"Closing this view will affect {Pluralize("application", confirmations.Length)}:";
                confirmationsVm = new FlyoutConfirmationsVm(confirmations, null, _uiRepository);
            }
            return new WindowSaveAsFlyoutVm(title, appOpeningMessage, t => _windowsTitleRegistry.IsValid(windowId, t), confirmationsVm);
        }

        /// <summary>
        /// Returns one of four fixed arrays, with buttons in the listed order. If the user must be
        /// asked and apps are affected, the buttons are Cancel, Close without Saving and Save &amp;
        /// Close. Asking only gives Don't save, Cancel and Save. Affected apps only gives Cancel
        /// and Confirm &amp; Close, which maps to DiscardAndExit. Neither flag gives Cancel alone.
        /// </summary>
        private IEnumerable<FlyoutAction> BuildWindowsCloseDialogActionsList(bool hasConfirmations, bool needToAskUser)
        {
            var cancel = new FlyoutAction("Cancel", FlyoutResult.Cancel);
            if (needToAskUser && hasConfirmations)
            {
                return new[]
                {
                    cancel,
                    new FlyoutAction("Close without Saving", WorkspaceFlyoutResult.DiscardAndExit),
                    new FlyoutAction("Save & Close", WorkspaceFlyoutResult.SaveAndExit, isPrimary: true)
                };
            }
            if (needToAskUser)
            {
                return new[]
                {
                    new FlyoutAction("Don't save", WorkspaceFlyoutResult.DiscardAndExit, false, null, false),
                    cancel,
                    new FlyoutAction("Save", WorkspaceFlyoutResult.SaveAndExit, isPrimary: true)
                };
            }
            if (hasConfirmations)
            {
                return new[]
                {
                    cancel,
                    new FlyoutAction("Confirm & Close", WorkspaceFlyoutResult.DiscardAndExit, isPrimary: true)
                };
            }
            return new[]
            {
                cancel
            };
        }

        /// <summary>
        /// Wraps the single confirmation in a one-element sequence so the list-based confirmations
        /// view can be reused. Confirming returns SaveAndExit.
        /// </summary>
        public IFlyoutViewModel CreateTabCloseFlyout(string title, AreaBeforeCloseResult confirmation)
        {
            var message = string.Format("Close {0}", title);
            var description = $"You are about to close {title} tab.";
            var icon = ActionContextHelpIcon;
            var actions = new List<FlyoutAction>
            {
                new FlyoutAction("Cancel", FlyoutResult.Cancel, isCancel: true),
                new FlyoutAction("Confirm & Close", WorkspaceFlyoutResult.SaveAndExit, isPrimary: true),
            };

            var content = new FlyoutConfirmationsVm(Enumerable.Repeat(confirmation, 1), null, _uiRepository);
            return new FlyoutViewModel(message, description, icon, actions, content);
        }

        public IFlyoutViewModel CreateLayoutSharingErrorFlyout()
        {
            var message = "Unable to share selected views";
            var description = "Something went wrong so it's not possible to share the selected views. Please try again later.";
            var icon = ActionErrorTriangleIcon;

            var actions = new List<FlyoutAction>
            {
                new FlyoutAction("Cancel", FlyoutResult.Cancel, isCancel: true),
                new FlyoutAction("Try Again", ShareLayoutFlyoutResult.TryAgain, isPrimary: true)
            };

            return new FlyoutViewModel(message, description, icon, actions);
        }

        /// <summary>
        /// The confirmations view is always built; when the sequence is empty, its header is null.
        /// </summary>
        public IFlyoutViewModel CreateWindowRemoveFlyout(string title, IEnumerable<AreaBeforeCloseResult> confirmations)
        {
            var confirmationsArray = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();
            var description = $"You are about to permanently delete view \"{title}\". This operation cannot be undone.";

            var appOpeningMessage = confirmationsArray.Any()
                ? $"Closing Autobahn will affect {Pluralize("application", confirmationsArray.Length)}:"
                : null;

            var message = $"Delete view \"{title}\"?";
            var details = description;
            var icon = ActionContextHelpIcon;

            var actions = new List<FlyoutAction>
            {
                new FlyoutAction("Cancel", FlyoutResult.Cancel, isCancel: false),
                new FlyoutAction("Delete", WorkspaceFlyoutResult.Delete, isPrimary: true)
            };

            var content = new FlyoutConfirmationsVm(confirmationsArray, appOpeningMessage, _uiRepository);

            return new FlyoutViewModel(message, details, icon, actions, content);
        }

        /// <summary>
        /// Strips trailing spaces and line breaks first so the postfix joins with exactly one
        /// space. With count 0, "...applications." becomes "...applications. How do you want to
        /// proceed?"; with count 2 the text is returned unchanged.
        /// </summary>
        private static string AppendHowDoYouWantToProceedPostfix(string baseDescription, int affectedApplicationsCount)
        {
            baseDescription = baseDescription.TrimEnd(' ', '\n', '\r');
            if (affectedApplicationsCount == 0)
            {
                baseDescription += " How do you want to proceed?";
            }
            return baseDescription;
        }
        /// <summary>
        /// Adds "s" only when count exceeds 1: 1 gives "1 application", 3 gives "3 applications",
        /// and 0 gives "0 application".
        /// </summary>
        private static string Pluralize(string word, int count)
        {
            return $"{count} {word}{(count > 1 ? "s" : string.Empty)}";
        }    
        /// <summary>
        /// Looked up on every access rather than cached, and cast directly to Shape, so a resource
        /// of another type throws InvalidCastException.
        /// </summary>
        private static Shape ActionContextHelpIcon => (Shape)System.Windows.Application.Current.Resources["ContextHelpIcon"];
        private static Shape ActionWarningTriangleIcon => (Shape)System.Windows.Application.Current.Resources["WarningTriangleIcon"];
        private static Shape ActionErrorTriangleIcon => (Shape)System.Windows.Application.Current.Resources["ErrorTriangleIcon"];
    }
}
