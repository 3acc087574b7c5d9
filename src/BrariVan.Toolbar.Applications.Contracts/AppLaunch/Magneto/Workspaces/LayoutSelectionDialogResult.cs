namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// The action picked in the layout selection dialog, plus the layout id when that action names
    /// a layout.
    /// </summary>
    public class LayoutSelectionDialogResult
    {
        /// <param name="layoutId">Specifies ID of selected or deleted layout in case of dialog action is SelectSavedLayout or DeleteLayout. Set is <c>null</c> otherwise.</param>
        public LayoutSelectionDialogResult(LayoutSelectionDialogAction action, string layoutId)
        {
            this.Action = action;
            this.LayoutId = layoutId;
        }

        /// <summary>
        /// LayoutId stays null. This constructor is for actions that name no layout.
        /// </summary>
        public LayoutSelectionDialogResult(LayoutSelectionDialogAction action)
        {
            this.Action = action;
        }

        public LayoutSelectionDialogAction Action { get; }

        /// <summary>
        /// ID of selected layout. Specified only in <see cref="LayoutSelectionDialogAction.SelectSavedLayout"/> and <see cref="LayoutSelectionDialogAction.DeleteLayout"/> modes.
        /// </summary>
        public string LayoutId { get; }
    }
}
