/*
 * Wraps one archived layout version as a selectable list item. Its name and id come from the
 * version's layout, while the caller supplies the app groups, the validity flag and the error
 * text.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory
{
    internal class LayoutVersionItemViewModel : LayoutItemViewModel, ILayoutVersionItemViewModel
    {
        /// <summary>
        /// The archive entry that the dialog passes to the layout controller when this version is
        /// restored.
        /// </summary>
        public LayoutArchiveVersionDto LayoutVersion { get; }

        public LayoutVersionItemViewModel(
            LayoutArchiveVersionDto layoutVersionVersion,
            IApplicationGroupItemViewModel[] applicationGroups, bool isValid, string errorText)
            : base(layoutVersionVersion.Layout.Name, layoutVersionVersion.Layout.Id, applicationGroups,
                   isFilteredOut: false)
        {
            LayoutVersion = layoutVersionVersion;
            IsValid = isValid;
            ErrorText = errorText;
        }

        public bool IsValid { get; }
        /// <summary>
        /// Null when the version is valid; otherwise it holds the message explaining why the
        /// version is broken.
        /// </summary>
        public string ErrorText { get; }
    }
}
