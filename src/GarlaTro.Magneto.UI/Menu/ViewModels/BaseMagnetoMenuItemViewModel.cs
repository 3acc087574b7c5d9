/*
 * Base for menu item view models that each wrap one menu model component. It subscribes to the
 * component's PropertyChanged, TitleChanged and Destroyed events and turns them into its own
 * title, icon and visibility notifications. Title, ToolTip and Icon read through to the component.
 * Visibility combines three checks: the component is not destroyed, this view model is not
 * disposed, and the subclass rule in GetIsVisible holds. Dispose and component destruction both
 * detach the handlers, so the component no longer holds callbacks into this object.
 */
#region Using Directives
  using System;
  using System.ComponentModel;
  using System.Windows.Media;
  using GarlaTro.UI.Contracts.Menuitem;
  using BrariVan.Common;
  using BrariVan.Common.Threading;
  using GarlaTro.Magneto.UI.Menu.Models;
  using GarlaTro.Magneto.UI.Menu.Views;
  using GarlaTro.UI.Utility;
#endregion

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal abstract class BaseMagnetoMenuItemViewModel<TComponent> : IMagnetoMenuItemViewModel where TComponent : class, IBaseMenuItemModel
    {
        private readonly TComponent _component;

        /// <summary>
        /// Dispose enters this latch, and its IsOpen state is the not-disposed part of IsVisible.
        /// </summary>
        private readonly Latch _disposeLatch = new Latch();

        private IMagnetoMenuItemViewModel _nextInList;

        protected BaseMagnetoMenuItemViewModel(TComponent component, object tag = null)
        {
            Guard.ArgumentIsNotNull(component, "component");

            _component = component;
            component.PropertyChanged += OnComponentPropertyChanged;
            component.TitleChanged += OnComponentTitleChanged;
            component.Destroyed += OnComponentDestroyed;

            this.Tag = tag;
            this.SubTitle = null;
            this.IconOpacityMask = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsVisibleChanged;

        public event EventHandler Destroyed;

        public string Title
        {
            get
            {
                return GetTitle();
            }
        }

        public string SubTitle { get; set; }

        public object ToolTip
        {
            get
            {
                return this._component.ToolTip;
            }
        }

        public object Icon
        {
            get
            {
                return this._component.Icon;
            }
        }

        public Brush IconOpacityMask { get; set; }

        public IMagnetoMenuItemViewModel NextInList
        {
            get
            {
                return _nextInList;
            }
            set
            {
                // Assigning raises the visibility change even when the value is unchanged, so
                // bindings on IsVisible re-evaluate.
                _nextInList = value;
                RaiseIsVisibleChanged();
            }
        }

        public object Tag { get; set; }

        public bool IsVisible
        {
            get
            {
                return !_component.IsDestroyed && _disposeLatch.IsOpen && GetIsVisible();
            }
        }

        protected TComponent Component
        {
            get
            {
                return this._component;
            }
        }

        /// <summary>
        /// Unbinding and OnDispose run only when TryEnter on the latch succeeds, which gates
        /// repeated calls.
        /// </summary>
        public void Dispose()
        {
            if (this._disposeLatch.TryEnter())
            {
                UnbindComponent();
                OnDispose();
            }
        }

        protected virtual void OnDispose()
        {
        }

        protected virtual string GetTitle()
        {
            return _component.Title;
        }

        protected virtual void UnbindComponent()
        {
            this._component.Destroyed -= OnComponentDestroyed;
            this._component.TitleChanged -= OnComponentTitleChanged;
            this._component.PropertyChanged -= OnComponentPropertyChanged;
        }
        /// <summary>
        /// A "Title" change goes through OnTitleChanged, as the TitleChanged event does, so a
        /// subclass override covers both routes. Property names other than "Title" and "Icon" are
        /// ignored.
        /// </summary>
        protected virtual void OnComponentPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                OnTitleChanged();
            }

            if (e.PropertyName == "Icon")
            {
                RaisePropertyChanged(MagnetoMenuConstants.IconChangedEventArgs);
            }
        }

        protected virtual void OnTitleChanged()
        {
            RaisePropertyChanged(MagnetoMenuConstants.TitleChangedEventArgs);
        }

        protected abstract bool GetIsVisible();

        /// <summary>
        /// Raises PropertyChanged for IsVisible first, then the plain IsVisibleChanged event.
        /// </summary>
        protected void RaiseIsVisibleChanged()
        {
            RaisePropertyChanged(MagnetoMenuConstants.IsVisibleChangedEventArgs);
            this.RaiseEvent(IsVisibleChanged, EventArgs.Empty);
        }

        protected virtual void RaisePropertyChanged(PropertyChangedEventArgs arguments)
        {
            this.RaiseEvent(this.PropertyChanged, arguments);
        }

        private void OnComponentTitleChanged(Object sender, PropertyChangedEventArgs<string> arguments)
        {
            OnTitleChanged();
        }

        /// <summary>
        /// Handlers are detached first, then Destroyed is raised, then visibility changes so that
        /// listeners re-read IsVisible, which checks the component's IsDestroyed flag.
        /// </summary>
        private void OnComponentDestroyed(Object sender, EventArgs eventArgs)
        {
            UnbindComponent();
            this.RaiseEvent(Destroyed, eventArgs);
            RaiseIsVisibleChanged();
        }
    }
}
