/*
 * No-op IRemoteViewsTracer. Every notification method is virtual and has an empty body, so an
 * instance can stand in wherever a tracer is required. A subclass can override only the
 * notifications it wants to record, and the rest stay silent.
 */
using System.Windows;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	public class TransparentRemoteViewsTracer : IRemoteViewsTracer
	{
	    /// <summary>
	    /// None of these methods calls another, so overriding one never changes what another does.
	    /// </summary>
	    public virtual void Produced(UiKey remoteViewId)
	    {
		}
		public virtual void Shown(UiKey remoteViewId, bool shown)
		{
		}
		public virtual void Hidden(UiKey remoteViewId, bool hidden)
		{
		}
		public virtual void TitleChanged(UiKey remoteViewId, string newTitle)
		{
		}
        public virtual void MenuVisibilityChanged(UiKey remoteViewId, bool visible)
        {
        }
		public virtual void ViewButtonsChanged(UiKey remoteViewId, ViewButtons newViewButtons)
		{
		}
		public virtual void Closed(UiKey remoteViewId)
		{
		}
		public virtual void SizingModeChanged(UiKey remoteViewId, SizingMode newSizingMode)
		{
		}
		public virtual void IsSizeControlledChanged(UiKey remoteViewId, bool newIsSizeControlled)
		{
		}
		public virtual void SizeToContentChanged(UiKey remoteViewId, SizeToContent sizeToContent)
		{
		}
		public virtual void MinSizeChanged(UiKey remoteViewId, Size size)
		{
		}
		public virtual void MaxSizeChanged(UiKey remoteViewId, Size size)
		{
		}
		public virtual void SizeChanged(UiKey remoteViewId, Size size)
		{
		}
		public virtual void Activated(UiKey remoteViewId, bool actualActivated)
		{
		}
		public virtual void BroughtToFront(UiKey remoteViewId, bool actualBroughtToFront)
		{
		}
		public virtual void ShownInactive(UiKey remoteViewId, bool actualShown)
		{
		}
		public virtual void IconChanged(UiKey remoteViewId)
		{
		}
	}
}
