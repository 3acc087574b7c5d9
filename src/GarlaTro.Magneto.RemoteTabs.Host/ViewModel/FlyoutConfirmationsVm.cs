using System.Collections.Generic;
using BrariVan.Common;
using System.Windows.Input;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// This is a view model for the flyout confirmations.
    /// </summary>
    internal class FlyoutConfirmationsVm : NotificationModel, IFlyoutConfirmationsVm, IFlyoutContent
    {
        /// <summary> The confirmations </summary>
        private readonly IEnumerable<AreaBeforeCloseResult> _confirmations;

        /// <summary> The bring to front command </summary>
        private readonly ICommand _bringToFrontCommand;

        /// <summary> The handle </summary>
        private nint _handle = System.IntPtr.Zero;


        /// <summary>
        /// Initializes a new instance of the <see cref="FlyoutConfirmationsVm"/> class.
        /// </summary>
        /// <param name="confirmations">The confirmations.</param>
        /// <param name="headerText">The header text.</param>
        /// <param name="uiRepository">The UI repository.</param>
        public FlyoutConfirmationsVm(IEnumerable<AreaBeforeCloseResult> confirmations, string headerText, IUiRepository uiRepository)
        {
            HeaderText = headerText;
            _confirmations = confirmations;
            // The command parameter must be an AreaBeforeCloseResult, because AreaId is read from
            // it without a null check.
            _bringToFrontCommand = new DelegateCommand<AreaBeforeCloseResult>(confirmation =>
            {
                UiKey uiAreaId = confirmation.AreaId;
                // Selection does not depend on the z-order step below, so the area is still
                // selected when no window resolves or no handle has been set.
                if (uiRepository.TryResolveController(uiAreaId, out ISelectionController selectionController))
                {
                    selectionController.Select();
                }

                // Z-order is changed only after SetHandle has supplied a non-zero handle. Until
                // then the command only selects.
                if (uiRepository.TryResolveController(uiAreaId, out IWindow window)
                    && _handle != System.IntPtr.Zero)
                {
                    // Places the area window right after _handle in z-order before any restore.
                    WinApi.InsertWindowAfter(window.Handle, _handle);

                    if (window.WindowState == System.Windows.WindowState.Minimized)
                    {
                        // ShowNoActivate restores the minimized window without moving focus to it.
                        WinApi.Default.ShowWindow(window.Handle, WindowShowOption.ShowNoActivate);
                    }

                    // Repeated after ShowWindow so that the final placement after _handle is the
                    // one left once the window has been restored.
                    WinApi.InsertWindowAfter(window.Handle, _handle);
                }
            });

        }

        /// <summary>
        /// Gets the confirmatoins.
        /// </summary>
        /// <value>The confirmatoins.</value>
        public IEnumerable<AreaBeforeCloseResult> Confirmations => _confirmations;

        /// <summary>
        /// Gets the header text.
        /// </summary>
        /// <value>The header text.</value>
        public string HeaderText { get; private set; }

        /// <summary>
        /// Gets the bring to front command.
        /// </summary>
        /// <value>The bring to front command.</value>
        public ICommand BringToFrontCommand => _bringToFrontCommand;

        /// <summary>
        /// Sets the handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        public void SetHandle(nint handle)
        {
            // Until this is called, BringToFrontCommand selects the area but leaves the z-order
            // alone.
            _handle = handle;
        }
    }
}
