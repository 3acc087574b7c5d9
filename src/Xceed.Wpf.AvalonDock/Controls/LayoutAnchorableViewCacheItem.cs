/*
 * Wraps one anchorable and hands out a single ContentPresenter for it, created on first use and
 * then reused, so the anchorable's content keeps one visual across requests.
 */
namespace Xceed.Wpf.AvalonDock.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using BrariVan.Controls.TabViewControl;
	using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
	using Xceed.Wpf.AvalonDock.Layout;

    /// <summary>
    /// Provides cached visual for an anchorable in a dock site.
    /// </summary>
    sealed class LayoutAnchorableViewCacheItem : FrameworkElement
    {
        readonly LayoutAnchorable _layoutElement;
        ContentPresenter _view;

        public LayoutAnchorableViewCacheItem(LayoutAnchorable layoutElement)
        {
            _layoutElement = layoutElement;
        }

        public LayoutAnchorable LayoutElement
        {
            get { return _layoutElement; }
        }

        public ContentPresenter View
        {
            get
            {
                if (_view == null)
                {
                    _view = new ContentPresenter();
                    // A binding rather than a one-time copy lets the presenter follow later
                    // changes to the anchorable's Content property.
                    _view.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Content") { Source = LayoutElement });
                }

                return _view;
            }
        }
    }
}
