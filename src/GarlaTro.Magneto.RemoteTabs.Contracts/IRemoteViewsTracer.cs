/*
 * Receives one callback for each change to a remote view, which is identified by its UiKey. The
 * changes include creation, showing, hiding, activation, closing, title, icon, menu and button
 * changes, and sizing rules and sizes, which use WPF's Size and SizeToContent.
 */
using System.Windows;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public interface IRemoteViewsTracer
    {
        void Produced(UiKey remoteViewId);
        /// <summary>
        /// Shown, Hidden, Activated, BroughtToFront and ShownInactive each pair the event with a
        /// bool, and the interface leaves the meaning of that bool to its callers.
        /// </summary>
        void Shown(UiKey remoteViewId, bool actualShown);
        void Hidden(UiKey remoteViewId, bool actualHidden);
        void TitleChanged(UiKey remoteViewId, string title);
        void MenuVisibilityChanged(UiKey remoteViewId, bool visible);
        void ViewButtonsChanged(UiKey remoteViewId, ViewButtons viewButtons);
        void Closed(UiKey remoteViewId);
        void SizingModeChanged(UiKey remoteViewId, SizingMode sizingMode);
        void IsSizeControlledChanged(UiKey remoteViewId, bool isSizeControlled);
        void SizeToContentChanged(UiKey remoteViewId, SizeToContent sizeToContent);
        void MinSizeChanged(UiKey remoteViewId, Size size);
        void MaxSizeChanged(UiKey remoteViewId, Size size);
        void SizeChanged(UiKey remoteViewId, Size size);
        void Activated(UiKey remoteViewId, bool actualActivated);
        void BroughtToFront(UiKey remoteViewId, bool actualBroughtToFront);
        void ShownInactive(UiKey remoteViewId, bool actualShown);
        void IconChanged(UiKey remoteViewId);
    }
}
