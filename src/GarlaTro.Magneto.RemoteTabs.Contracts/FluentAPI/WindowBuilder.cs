/*
 * Configures one window of a workspace (size, location, state, flags, timestamps, pin and topmost)
 * together with its layout, then builds a WindowDto. The layout root is a ScreenPartsHolderBuilder
 * whose parent is the WorkspaceBuilder rather than this builder, so calling Up from the layout
 * lands on the workspace. BuildInternal requires a layout, copies the settings into the DTO and
 * then normalizes tab activation, so that exactly one tab in the window ends up active.
 */
using System;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class WindowBuilder : INestedBuilder<WorkspaceBuilder>
    {
        /// <summary>
        /// Used unless WithSize is called.
        /// </summary>
        private static readonly Size DefaultSize = new Size(600, 400);

        private readonly WorkspaceBuilder _parent;
        private readonly UiKey _id;
        private readonly string _name;
        private ScreenPartsHolderBuilder<WorkspaceBuilder> _screenPartsHolderBuilder;
        private Size _size = DefaultSize;
        /// <summary>
        /// Null means no location was given; the DTO receives null in that case.
        /// </summary>
        private Point? _location;
        /// <summary>
        /// Stays at the enum's default value unless Maximized or Minimized is called; each call
        /// overwrites the previous state.
        /// </summary>
        private WindowState _windowState;
        private bool _isActive;
        private bool _isUnloaded;
        private bool _isTitleOverriden;
        /// <summary>
        /// Stays 0 unless Unloaded is called, and 0 is what reaches the nullable DTO field, never
        /// null; the same holds for _openedOn and Opened.
        /// </summary>
        private long _unloadedOn;
        private long _openedOn;
        private bool _isChanged;
        private PinnedDto _pinned;
        private bool _isTopmost;

        public WindowBuilder(WorkspaceBuilder parent, string name, UiKey id)
        {
            _parent = parent;
            _id = id;
            _name = name;
        }

        public WindowBuilder WithSize(Size size)
        {
            _size = size;
            return this;
        }

        public WindowBuilder WithLocation(Point location)
        {
            _location = location;
            return this;   
        }

        public WindowBuilder Maximized()
        {
            _windowState = WindowState.Maximized;
            return this;
        }

        public WindowBuilder Minimized()
        {
            _windowState = WindowState.Minimized;
            return this;
        }

        public WindowBuilder Activated()
        {
            _isActive = true;
            return this;
        }

        public WindowBuilder Changed()
        {
            _isChanged = true;
            return this;
        }

        public WindowBuilder WithTitleOverriden()
        {
            _isTitleOverriden = true;
            return this;
        }

        public WindowBuilder WithTitleOverriden(bool actualValue)
        {
            _isTitleOverriden = actualValue;
            return this;
        }

        public WindowBuilder Unloaded(long? unloadedOn = null)
        {
            _isUnloaded = true;
            // With no argument the current Unix time is taken when this method runs, not when the
            // window is built.
            _unloadedOn = unloadedOn ?? DateTimeUnixTime.GetCurrentUnixTime();
            return this;
        }

        public WindowBuilder Opened(long? openedOn = null)
        {
            _openedOn = openedOn ?? DateTimeUnixTime.GetCurrentUnixTime();
            return this;
        }

        public WindowBuilder Pinned(PinnedDto pinned)
        {
            _pinned = pinned;
            return this;
        }

        public WindowBuilder SetTopmost(bool value)
        {
            _isTopmost = value;
            return this;
        }

        /// <summary>
        /// Each call starts a new layout and replaces any earlier one.
        /// </summary>
        public ScreenPartsHolderBuilder<WorkspaceBuilder> WithDocks()
        {
            // The workspace, not this window, is passed as the parent.
            _screenPartsHolderBuilder = new ScreenPartsHolderBuilder<WorkspaceBuilder>(_parent);
            return _screenPartsHolderBuilder;
        }

        public TabsBuilder<WorkspaceBuilder> WithTabs()
        {
            return WithDocks().WithTabs();
        }

        /// <summary>
        /// Starts a fresh layout on every call, so further tabs must be added through the returned
        /// TabBuilder.
        /// </summary>
        public TabBuilder<WorkspaceBuilder> WithTab(string areaId)
        {
            return WithTabs().WithTab(areaId);   
        }

        internal WindowDto BuildInternal()
        {
            // Without a layout there would be no PartsHolder and no tabs for AdjustTabs to work
            // on.
            if (_screenPartsHolderBuilder == null)
            {
                throw new InvalidOperationException("Please add at least one client area to window.");
            }

            var window = new WindowDto
            {
                WindowId = _id,
                IsActive = _isActive,
                Size = _size,
                WindowState = _windowState,
                Title = _name,
                IsUnloaded  = _isUnloaded,
                UnloadedOnEpochTimestamp = _unloadedOn,
                OpenedOnEpochTimestamp = _openedOn,
                PartsHolder =  _screenPartsHolderBuilder.BuildInternal(),
                IsTitleOverriden = _isTitleOverriden,
                Location = _location,
                IsChanged = _isChanged,
                Pinned = _pinned,
                IsTopmost = _isTopmost
            };
            // Has to run after PartsHolder is built, because it edits the TabDto objects in that
            // tree in place.
            AdjustTabs(window);
            return window;
        }

        private void AdjustTabs(WindowDto window)
        {
            // ReSharper disable PossibleNullReferenceException
            var tabsCollector = new TabsCollector();
            window.PartsHolder.Accept(tabsCollector);
            var tabs = tabsCollector.Tabs;
            
            var shouldSetFirstTab = true;
            // Walks from last to first, so the last active tab in visiting order keeps IsActive
            // and every earlier active tab is cleared; with A (active), B, C (active), C stays
            // active and A is cleared.
            for (var i = tabs.Count - 1; i >= 0; i--)
            {
                var tab = tabs[i];
                if (tab.IsActive)
                {
                    if (shouldSetFirstTab)
                    {
                        shouldSetFirstTab = false;    
                    }
                    else
                    {
                        tab.IsActive = false;
                    }
                }
            }
            // No tab was active, so the last tab is activated: with A, B and C none active, C
            // becomes active. The list is never empty, because every leaf strip holds at least one
            // tab.
            if (shouldSetFirstTab)
            {
                tabs[tabs.Count - 1].IsActive = true;
            }
            // ReSharper enable PossibleNullReferenceException
        }

        public WorkspaceBuilder Up() => _parent;

        INestedBuilder INestedBuilder.Parent() => Up();
    }
}
