/*
 * Opens, closes, shows, hides, activates and brings windows to the front, identifying each by a
 * view or a view model. Views are passed in as factories or view models, optionally tied to a
 * portlet or view Guid, and resource dictionaries can be registered by pack URI.
 */
using System;
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IWindowService
    {
        void Open(Func<FrameworkElement> buildView);
        void Open(Guid portletId, Func<FrameworkElement> buildView);
        bool IsViewOpened(FrameworkElement view);
        bool IsViewOpened(object viewModel);
        void Close(FrameworkElement viewToRemove);
        void BringToFront(FrameworkElement view);
        void BringToFront(FrameworkElement view, bool showOnTopOfOtherApps);
        void BringToFront(object viewModel);
        void BringToFront(object viewModel, bool showOnTopOfOtherApps);
        void Open(object viewModel);
        void Open(Guid portletId, object viewModel);
        void RegisterResourceDictionary(Uri packUri);
        void ShowWindow(object viewModel);
        void HideWindow(object viewModel);

        void OpenAndAttach(Guid viewId, object viewModel);
        void OpenAndAttach(Guid viewId, Func<FrameworkElement> buildView);
        /// <summary>
        /// Unlike the other window actions, activation reports its outcome as a bool.
        /// </summary>
        bool ActivateWindow(object viewModel);
    }
}
