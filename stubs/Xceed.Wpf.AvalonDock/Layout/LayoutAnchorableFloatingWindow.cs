// Stand-in for the docking library's floating window model (used by
// src/Xceed.Wpf.AvalonDock): the root of one window's docking area, holding one pane group, and
// building that group's controls through the docking manager it belongs to.
using System.Collections.Generic;
using System.Windows;
using Xceed.Wpf.AvalonDock.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal sealed class LayoutAnchorableFloatingWindow : LayoutElement, IDockingAreaRootLayoutElement, ILayoutContainer
    {
        private readonly IDockingManager _manager;
        private LayoutAnchorablePaneGroup _rootPanel;

        /// <summary>
        /// The window joins its manager's layout at once, so the controls built for it find the
        /// manager through their root.
        /// </summary>
        public LayoutAnchorableFloatingWindow(IDockingManager manager)
        {
            _manager = manager;
            manager?.Layout?.DetachedWindows.Add(this);
        }

        public IDockingManager Manager => _manager;

        public LayoutAnchorablePaneGroup RootPanel
        {
            get => _rootPanel;
            set
            {
                if (_rootPanel == value)
                    return;
                RaisePropertyChanging(nameof(RootPanel));
                if (_rootPanel != null)
                    _rootPanel.Parent = null;
                _rootPanel = value;
                if (_rootPanel != null)
                {
                    (_rootPanel.Parent)?.RemoveChild(_rootPanel);
                    _rootPanel.Parent = this;
                }
                RaisePropertyChanged(nameof(RootPanel));
            }
        }

        public IEnumerable<ILayoutElement> Children
        {
            get
            {
                if (_rootPanel != null)
                    yield return _rootPanel;
            }
        }

        public int ChildrenCount => _rootPanel == null ? 0 : 1;

        public void RemoveChild(ILayoutElement element)
        {
            if (element == _rootPanel)
                RootPanel = null;
        }

        public UIElement CreateUiElementForModel(IStyleDictionary styleSource)
        {
            return _manager.CreateUiElementForModel(this, styleSource);
        }
    }
}
