/*
 * Holds an editable window title for the view, plus two fixed values: the suggested unique title
 * and whether a conflict was reported. Apply is enabled only while the title is non-blank and
 * accepted by the given function. Both outcomes go out through FlyoutContentComplete, and nothing
 * happens if nothing is subscribed.
 */
using System;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// Asks for a window title, offering a unique one: Apply completes it while the entered
    /// title is accepted by the given function, Cancel completes it with Cancel.
    /// </summary>
    internal sealed class WindowRenameFlyoutVm : NotificationModel, IWindowRenameFlyoutVm
    {
        private string _windowTitle;

        public event Action<FlyoutResult> FlyoutContentComplete;

        public WindowRenameFlyoutVm(string windowTitle, string notUniqueWindowTitle, Func<string, bool> isValidTitle, bool hasConflict)
        {
            _windowTitle = windowTitle;
            NotUniqueWindowTitle = notUniqueWindowTitle;
            HasConflict = hasConflict;
            CancelCommand = new FlyoutGenericContentAction(FlyoutResult.Cancel.Key, "Cancel",
                new DelegateCommand(() => FlyoutContentComplete?.Invoke(FlyoutResult.Cancel)));
            ApplyCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.Apply.Key, "Apply",
                new DelegateCommand(() => FlyoutContentComplete?.Invoke(WorkspaceFlyoutResult.Apply),
                    () => !string.IsNullOrWhiteSpace(_windowTitle) && isValidTitle(_windowTitle)), true);
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { UpdateProperty(() => WindowTitle, ref _windowTitle, value); }
        }

        public string NotUniqueWindowTitle { get; }

        public IFlyoutGenericContentAction CancelCommand { get; }

        public IFlyoutGenericContentAction ApplyCommand { get; }

        public bool HasConflict { get; }

        /// <summary>
        /// The handle is ignored.
        /// </summary>
        public void SetHandle(IntPtr handle)
        {
        }
    }
}
