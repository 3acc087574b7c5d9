/*
 * Describes a tab by header, view type and merge index, with visibility taken from two sources.
 * One is a flag pushed by an optional observable, and the other is an optional function polled on
 * every read. IsVisible is true only when both allow it. Each value from the observable, and an
 * error from it, raises IsVisibleChanged. A change in the function's result raises nothing.
 */
using System;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public sealed class TabDescriptor
    {
        private readonly string _tabHeader;
        private readonly Type _viewType;
        private readonly long _mergeIndex;
        private readonly Func<bool> _visibilityFunc;

        public TabDescriptor(string tabHeader, Type viewType, long mergeIndex)
            : this(tabHeader, viewType, mergeIndex, null)
        {}

        public TabDescriptor(string tabHeader, Type viewType, long mergeIndex, Func<bool> visibilityFunc) :
            this(tabHeader, viewType, mergeIndex, visibilityFunc, null)
        {}

        /// <summary>
        /// Volatile because the observable's callbacks may write it from a different thread than
        /// the one reading IsVisible. It starts true, so a tab without an observable depends only
        /// on the function.
        /// </summary>
        private volatile bool _visible = true;

        public TabDescriptor(string tabHeader, Type viewType, long mergeIndex, Func<bool> visibilityFunc,
            IObservable<bool> visibleObservable)
        {
            _tabHeader = tabHeader;
            _viewType = viewType;
            _mergeIndex = mergeIndex;
            _visibilityFunc = visibilityFunc;
            if (visibleObservable != null)
            {
                visibleObservable.Subscribe(OnVisibilityChanged, OnVisibilityError);
            }
        }

        public event EventHandler IsVisibleChanged;

        public string TabHeader
        {
            get
            {
                return _tabHeader;
            }
        }

        public Type ViewType
        {
            get
            {
                return _viewType;
            }
        }

        public long MergeIndex
        {
            get
            {
                return _mergeIndex;
            }
        }

        public bool IsVisible
        {
            get
            {
                // For example, a true flag with a function returning false gives false; with no
                // function, only the flag decides.
                return _visible && (_visibilityFunc == null || _visibilityFunc());
            }
        }

        private void OnVisibilityChanged(bool value)
        {
            _visible = value;
            OnIsVisibleChanged(EventArgs.Empty);
        }

        private void OnVisibilityError(Exception error)
        {
            // An error hides the tab for good, because an observable sends no more values after an
            // error.
            OnVisibilityChanged(false);
        }

        private void OnIsVisibleChanged(EventArgs e)
        {
            IsVisibleChanged.Raise(this, e);
        }
    }
}
