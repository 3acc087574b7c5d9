/*
 * A WPF tab view that shows main content plus header, footer and adorner slots, and reports key
 * presses, size changes and selection or active-state changes to subscribers. Attach subscribes to
 * SizeChanged and to changes of the ViewUtilities IsSelected and IsActive attached properties, and
 * Detach removes those subscriptions again. Both run on the UI thread through InvokeOnUiThread.
 * Every event goes through RaiseEvent, which drops it unless the view is attached;
 * _attachOperationLock guards that flag. OnApplyTemplate looks up the template parts that the size
 * properties read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Windows implementation of the Shell Tab Component View
    /// Is aware of operations taking place on any thread, and will dispatch to the UI thread as needed to ensure the operations are performed on the correct thread
    /// </summary>
    internal class MagnetoTabComponentView : ContentControl,
                                            IMagnetoWindowTabComponentView,
                                            IContentComponentPart,
                                            IInputComponentPart,
                                            IEnableComponentPart,
                                            ISelectionComponentPart
    {
        #region Members

        private const String PartContentName = "PART_Content";

        private const String PartFooterName = "PART_Footer";

        /// <summary>
        /// Assigned in the static constructor; its only use is the warning logged by an unmatched
        /// Detach.
        /// </summary>
        private static readonly ILog Logger;



        /// <summary>
        /// Holds the two attached-property subscriptions made by Attach, so Detach can dispose them
        /// together.
        /// </summary>
        private IDisposable _subscriptionsAnchor;

        /// <summary>
        /// True between Attach and Detach; RaiseEvent reads it to decide whether events reach
        /// subscribers. Always read or written under _attachOperationLock.
        /// </summary>
        private Boolean _attached;

        /// <summary>
        /// Shared by Attach, Detach and RaiseEvent, so the attach flag and the subscriptions change
        /// together.
        /// </summary>
        private readonly Object _attachOperationLock = new object();

        private Boolean _isSelected;

        private Boolean _isActive;

        /// <summary>
        /// Null until OnApplyTemplate runs, so ContentWidth and ContentHeight need the template
        /// applied first; _footerContent has the same rule for the footer sizes.
        /// </summary>
        private ContentPresenter _content;

        private ContentControl _footerContent;



        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty FooterContentProperty;

        public static readonly DependencyProperty FooterContentTemplateProperty;

        public static readonly DependencyProperty HeaderContentProperty;

        public static readonly DependencyProperty HeaderContentTemplateProperty;

        public static readonly DependencyProperty AdornerContentProperty;

        public static readonly DependencyProperty AdornerContentTemplateProperty;

        #endregion


        /// <summary>
        /// Registers the six slot properties with a null default, then points the default style key
        /// at this type.
        /// </summary>
        static MagnetoTabComponentView()
        {
            Logger = LogManager.GetLogger("GarlaTro");

            FooterContentProperty = DependencyProperty.Register(nameof(FooterContent),
                                                                typeof(Object),
                                                                typeof(MagnetoTabComponentView),
                                                                new FrameworkPropertyMetadata(null));

            FooterContentTemplateProperty = DependencyProperty.Register(nameof(FooterContentTemplate),
                                                                        typeof(DataTemplate),
                                                                        typeof(MagnetoTabComponentView),
                                                                        new FrameworkPropertyMetadata(null));

            HeaderContentProperty = DependencyProperty.Register(nameof(HeaderContent),
                                                                typeof(Object),
                                                                typeof(MagnetoTabComponentView),
                                                                new FrameworkPropertyMetadata(null));

            HeaderContentTemplateProperty = DependencyProperty.Register(nameof(HeaderContentTemplate),
                                                                        typeof(DataTemplate),
                                                                        typeof(MagnetoTabComponentView),
                                                                        new FrameworkPropertyMetadata(null));

            AdornerContentProperty = DependencyProperty.Register(nameof(AdornerContent),
                                                                 typeof(Object),
                                                                 typeof(MagnetoTabComponentView),
                                                                 new FrameworkPropertyMetadata(null));

            AdornerContentTemplateProperty = DependencyProperty.Register(nameof(AdornerContentTemplate),
                                                                         typeof(DataTemplate),
                                                                         typeof(MagnetoTabComponentView),
                                                                         new FrameworkPropertyMetadata(null));

            // Makes WPF use the style keyed by this type, whose template is expected to contain
            // PART_Content and PART_Footer.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MagnetoTabComponentView),
                                                     new FrameworkPropertyMetadata(typeof(MagnetoTabComponentView)));
        }


        #region Events

        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        public event EventHandler<ResizedEventArgs> Resized;

        public event EventHandler<PropertyChangedEventArgs<Boolean>> IsSelectedChanged;

        public event EventHandler<PropertyChangedEventArgs<Boolean>> IsActiveChanged;

        #endregion


        #region Properties

        /// <summary>
        /// The setter only raises IsSelectedChanged when the value actually changes, and only while
        /// attached; setting true twice raises one event.
        /// </summary>
        public Boolean IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // The old value is rebuilt as !value, which is exact for a Boolean that just
                    // changed: going false to true passes (false, true).
                    RaiseEvent(IsSelectedChanged,
                               new PropertyChangedEventArgs<Boolean>(!value,
                                                                     value));
                }
            }
        }

        public Boolean IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaiseEvent(IsActiveChanged,
                               new PropertyChangedEventArgs<Boolean>(!value,
                                                                     value));
                }
            }
        }

        #region DependencyProperties

        /// <summary>
        /// The model content to be displayed in the footer area
        /// </summary>
        public Object FooterContent
        {
            get => GetValue(FooterContentProperty);
            set => SetValue(FooterContentProperty, value);
        }

        /// <summary>
        /// Template for footer content.
        /// </summary>
        public DataTemplate FooterContentTemplate
        {
            get => (DataTemplate)GetValue(FooterContentTemplateProperty);
            set => SetValue(FooterContentTemplateProperty, value);
        }

        /// <summary>
        /// The model content to be displayed in the header area
        /// </summary>
        public Object HeaderContent
        {
            get => GetValue(HeaderContentProperty);
            set => SetValue(HeaderContentProperty, value);
        }

        /// <summary>
        /// Template for header content.
        /// </summary>
        public DataTemplate HeaderContentTemplate
        {
            get => (DataTemplate)GetValue(HeaderContentTemplateProperty);
            set => SetValue(HeaderContentTemplateProperty, value);
        }

        /// <summary>
        /// The model content to be displayed in the adorner overlay area next to footer
        /// </summary>
        public Object AdornerContent
        {
            get => GetValue(AdornerContentProperty);
            set => SetValue(AdornerContentProperty, value);
        }

        /// <summary>
        /// Template for adorner content.
        /// </summary>
        public DataTemplate AdornerContentTemplate
        {
            get => (DataTemplate)GetValue(AdornerContentTemplateProperty);
            set => SetValue(AdornerContentTemplateProperty, value);
        }

        #endregion

        #endregion


        #region IMagnetoWindowTabComponentView implementation

        /// <summary>
        /// Forwards the interface event to FrameworkElement.Loaded, so subscribers attach to the
        /// real WPF event.
        /// </summary>
        event RoutedEventHandler IMagnetoWindowTabComponentView.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }


        Boolean IMagnetoWindowTabComponentView.IsLoaded => IsLoaded;

        #endregion


        /// <summary>
        /// Returns IsSelected read back after the setter and any IsSelectedChanged handlers have
        /// run.
        /// </summary>
        public Boolean Select()
        {
            IsSelected = true;

            return IsSelected;
        }

        /// <summary>
        /// Idempotent: a second Attach sees _attached and returns, so handlers are never subscribed
        /// twice.
        /// </summary>
        public void Attach()
        {
            Action action = delegate
            {
                lock (_attachOperationLock)
                {
                    if (_attached) { return; }

                    _attached = true;

                    SizeChanged += ComponentSizeChanged;
                    // CompositeDisposable groups the objects returned by both
                    // AddPropertyChangedHandler calls, so one Dispose in Detach ends both.
                    _subscriptionsAnchor = new CompositeDisposable(
                        this.AddPropertyChangedHandler(ViewUtilities.IsSelectedProperty, OnIsSelectedPropertyChanged),
                        this.AddPropertyChangedHandler(ViewUtilities.IsActiveProperty, OnIsActivePropertyChanged));
                }
            };

            InvokeOnUiThread(action);
        }

        /// <summary>
        /// A Detach without a matching Attach logs a warning and changes nothing. After Detach,
        /// RaiseEvent drops events, and a later Attach subscribes again.
        /// </summary>
        public void Detach()
        {
            Action action = delegate
            {
                lock (_attachOperationLock)
                {
                    if (!_attached)
                    {
                        Logger.Warn("MagnetoWindowTabComponentView.Detach called without corresponding attach");
                        return;
                    }

                    SizeChanged -= ComponentSizeChanged;
                    // Disposing the composite disposes each subscription it holds; a later Attach
                    // creates a new composite.
                    _subscriptionsAnchor.Dispose();
                    _attached = false;
                }
            };

            InvokeOnUiThread(action);
        }

        #region IContentComponentPart implementation

        Boolean IEnableComponentPart.IsEnabled
        {
            get => IsEnabled;
            set => IsEnabled = value;
        }

        DataTemplate IContentComponentPart.ContentTemplate
        {
            get => ContentTemplate;
            set => ContentTemplate = value;
        }

        #endregion


        #region IMagnetoWindowTabComponentView

        [ExcludeFromCodeCoverage]
        public Double ContentWidth => _content.ActualWidth;

        [ExcludeFromCodeCoverage]
        public Double ContentHeight => _content.ActualHeight;

        [ExcludeFromCodeCoverage]
        public Double FooterWidth => _footerContent.ActualWidth;

        [ExcludeFromCodeCoverage]
        public Double FooterHeight => _footerContent.ActualHeight;

        #endregion


        /// <summary>
        /// Runs the action inline when already on this control's dispatcher thread. Otherwise
        /// Dispatcher.Invoke blocks the caller until the action finishes, so Attach and Detach have
        /// taken effect when they return.
        /// </summary>
        public void InvokeOnUiThread(Action action)
        {
            if (CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Calls base first and skips the event when a handler already marked the key handled.
        /// Because this is the tunnelling preview, child elements see the key afterwards.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Handled) { return; }

            // Passes only the key and the modifier keys held at that moment, for example Key.S
            // with ModifierKeys.Control.
            var eventArgs = new KeyPressedEventArgs(e.Key, e.KeyboardDevice.Modifiers);
            RaiseEvent(KeyPressed, eventArgs);
        }

        [ExcludeFromCodeCoverage]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null for a missing part, which leaves the field null. A part of
            // another type makes the cast throw InvalidCastException.
            _content = (ContentPresenter)Template.FindName(PartContentName, this);
            _footerContent = (ContentControl)Template.FindName(PartFooterName, this);
        }

        /// <summary>
        /// Reports the new size with the flag passed as false whenever WPF changes the control's
        /// rendered size.
        /// </summary>
        private void ComponentSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            RaiseEvent(Resized,
                       new ResizedEventArgs(e.NewSize, false));
        }







        /// <summary>
        /// Copies the attached property into IsSelected, so the setter's change check filters
        /// repeated values and raises IsSelectedChanged.
        /// </summary>
        private void OnIsSelectedPropertyChanged(Object sender, EventArgs e)
        {
            IsSelected = ViewUtilities.GetIsSelected(this);
        }

        /// <summary>
        /// Same mirroring for IsActive, which raises IsActiveChanged only on a real change.
        /// </summary>
        private void OnIsActivePropertyChanged(Object sender, EventArgs e)
        {
            IsActive = ViewUtilities.GetIsActive(this);
        }



        /// <summary>
        /// Checks the attach flag under the lock but invokes the handler after releasing it, so
        /// slow handlers don't block Attach or Detach on other threads. A null handler means there
        /// are no subscribers and nothing happens.
        /// </summary>
        private void RaiseEvent<TEventArgs>(
            EventHandler<TEventArgs> handler,
            TEventArgs arguments)
            where TEventArgs : EventArgs
        {
            lock (_attachOperationLock)
            {
                if (!_attached) { return; }
            }

            handler?.Invoke(this, arguments);
        }
    }
}
