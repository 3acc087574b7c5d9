/*
 * Converts between the dialog's LayoutSelectionDialogAction and LayoutSelectionDialogResult and
 * the Foundation LayoutSelection and LayoutSelectionResult types, using four ToSelectionResult
 * extension overloads. Only the running and saved choices map across, and every other value throws
 * ArgumentOutOfRangeException. The two result overloads carry LayoutId only for the saved case, so
 * a round trip keeps the id for saved layouts and drops it for running ones.
 */
using System;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public static class LayoutSelectionTypeConvertor
    {
        public static Foundation.LayoutSelection ToSelectionResult(this LayoutSelectionDialogAction dialogAction)
        {
            switch (dialogAction)
            {
                case LayoutSelectionDialogAction.SelectRunningLayout:
                    return Foundation.LayoutSelection.Running;
                case LayoutSelectionDialogAction.SelectSavedLayout:
                    return Foundation.LayoutSelection.Saved;
                default:
                    // Other actions are intended for background application 
                    throw new ArgumentOutOfRangeException(nameof(dialogAction), dialogAction, null);
            }
        }

        /// <summary>
        /// Inverse of the action mapping above; any LayoutSelection value other than Running and
        /// Saved throws.
        /// </summary>
        public static LayoutSelectionDialogAction ToSelectionResult(this Foundation.LayoutSelection layoutSelection)
        {
            switch (layoutSelection)
            {
                case Foundation.LayoutSelection.Running:
                    return LayoutSelectionDialogAction.SelectRunningLayout;
                case Foundation.LayoutSelection.Saved:
                    return LayoutSelectionDialogAction.SelectSavedLayout;
                default:
                    throw new ArgumentOutOfRangeException(nameof(layoutSelection), layoutSelection, null);
            }
        }

        /// <summary>
        /// Precondition: dialogResult must be non-null, because its Action is read before any
        /// check.
        /// </summary>
        public static Foundation.LayoutSelectionResult ToSelectionResult(this LayoutSelectionDialogResult dialogResult)
        {
            switch (dialogResult.Action)
            {
                // Any LayoutId on a running result is discarded, and a DeleteLayout result, for
                // example, reaches the default branch and throws.
                case LayoutSelectionDialogAction.SelectRunningLayout:
                    return new Foundation.LayoutSelectionResult(Foundation.LayoutSelection.Running);
                case LayoutSelectionDialogAction.SelectSavedLayout:
                    return new Foundation.LayoutSelectionResult(Foundation.LayoutSelection.Saved, dialogResult.LayoutId);
                default:
                    throw new ArgumentOutOfRangeException(nameof(dialogResult), dialogResult.Action, null);
            }
        }

        public static LayoutSelectionDialogResult ToSelectionResult(this Foundation.LayoutSelectionResult layoutSelectionResult)
        {
            switch (layoutSelectionResult.Selection)
            {
                // Running yields a result whose LayoutId is null, while Saved with id "abc" yields
                // SelectSavedLayout with LayoutId "abc".
                case Foundation.LayoutSelection.Running:
                    return new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectRunningLayout);
                case Foundation.LayoutSelection.Saved:
                    return new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectSavedLayout, layoutSelectionResult.LayoutId);
                default:
                    throw new ArgumentOutOfRangeException(nameof(layoutSelectionResult), layoutSelectionResult.Selection, null);
            }
        }
    }
}
