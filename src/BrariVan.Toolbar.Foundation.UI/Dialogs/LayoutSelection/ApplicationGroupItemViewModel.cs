/*
 * Holds one window's group for the layout lists: its name and its apps, copied into a read-only
 * array when the group is built.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    /// <summary>
    /// One window of a layout list: its name and the apps it holds.
    /// </summary>
    internal class ApplicationGroupItemViewModel : IApplicationGroupItemViewModel
    {
        public ApplicationGroupItemViewModel(string groupName, IEnumerable<IApplicationItemViewModel> applications)
        {
            GroupName = groupName;
            Applications = applications.ToReadOnlyArray();
        }

        public string GroupName { get; }

        public IReadOnlyArray<IApplicationItemViewModel> Applications { get; }

        /// <summary>
        /// True for exactly one app; this is what lets the view treat the group as a single app.
        /// </summary>
        public bool IsSingleApplicationGroup => Applications.Length == 1;
    }
}
