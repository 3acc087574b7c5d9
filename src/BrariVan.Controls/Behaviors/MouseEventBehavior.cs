/*
 * Maps left mouse button activity on the element to bindable commands and keeps the mouse captured
 * between press and release. A preview press runs PreviewMouseDownCommand and then either marks
 * the press handled or moves logical focus back and forth. A normal press captures the mouse and
 * runs MouseDownCommand. The release, Escape in the owning window, or a lost capture ends the
 * capture. A release over the element runs MouseUpCommand, while every other ending runs
 * ReleaseMouseCommand.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class MouseEventBehavior : Behavior<UIElement> {
        public static readonly DependencyProperty PreviewMouseDownCommandProperty = DependencyProperty.Register("PreviewMouseDownCommand", typeof(ICommand), typeof(MouseEventBehavior));
        public static readonly DependencyProperty MouseDownCommandProperty = DependencyProperty.Register("MouseDownCommand", typeof(ICommand), typeof(MouseEventBehavior));
        public static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.Register("MouseUpCommand", typeof(ICommand), typeof(MouseEventBehavior));
        public static readonly DependencyProperty ReleaseMouseCommandProperty = DependencyProperty.Register("ReleaseMouseCommand", typeof(ICommand), typeof(MouseEventBehavior));
        public static readonly DependencyProperty PreviewMouseDownCommandParameterProperty = DependencyProperty.Register("PreviewMouseDownCommandParameter", typeof(object), typeof(MouseEventBehavior));
        public static readonly DependencyProperty HandlePreviewMouseDownEventProperty = DependencyProperty.Register("HandlePreviewMouseDownEvent", typeof(bool), typeof(MouseEventBehavior), new PropertyMetadata(false));
        public static readonly DependencyProperty PreviewMouseDownCommandTargetProperty = DependencyProperty.Register("PreviewMouseDownCommandTarget", typeof(IInputElement), typeof(MouseEventBehavior));

        /// <summary>
        /// True only between a press that got capture and the end of that capture; the handlers
        /// check it to ignore events outside that span.
        /// </summary>
        private bool _subscribed;
        /// <summary>
        /// The window whose PreviewKeyDown is hooked for Escape, kept so that the same window can
        /// be unhooked.
        /// </summary>
        private Window _window;

        public ICommand ReleaseMouseCommand {
            get { return (ICommand)GetValue(ReleaseMouseCommandProperty); }
            set { SetValue(ReleaseMouseCommandProperty, value); }
        }

        public ICommand MouseUpCommand {
            get { return (ICommand)GetValue(MouseUpCommandProperty); }
            set { SetValue(MouseUpCommandProperty, value); }
        }

        public ICommand PreviewMouseDownCommand {
            get { return (ICommand)GetValue(PreviewMouseDownCommandProperty); }
            set { SetValue(PreviewMouseDownCommandProperty, value); }
        }

        public ICommand MouseDownCommand {
            get { return (ICommand)GetValue(MouseDownCommandProperty); }
            set { SetValue(MouseDownCommandProperty, value); }
        }

        public object PreviewMouseDownCommandParameter {
            get { return GetValue(PreviewMouseDownCommandParameterProperty); }
            set { SetValue(PreviewMouseDownCommandParameterProperty, value); }
        }

        public bool HandlePreviewMouseDownEvent {
            get { return (bool)GetValue(HandlePreviewMouseDownEventProperty); }
            set { SetValue(HandlePreviewMouseDownEventProperty, value); }
        }

        public IInputElement PreviewMouseDownCommandTarget {
            get { return (IInputElement) GetValue(PreviewMouseDownCommandTargetProperty); }
            set { SetValue(PreviewMouseDownCommandTargetProperty, value); }
        }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectPreviewMouseDown;
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectMouseDown;
            AssociatedObject.MouseLeftButtonUp += AssociatedObjectMouseUp;
            AssociatedObject.IsMouseCapturedChanged += AssociatedObjectIsMouseCapturedChanged;
        }

        protected override void OnDetaching() {
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectPreviewMouseDown;
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectMouseDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObjectMouseUp;
            AssociatedObject.IsMouseCapturedChanged -= AssociatedObjectIsMouseCapturedChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// With a target, a RoutedCommand is sent through that target. Every other case, including
        /// a RoutedCommand without a target, uses the plain ICommand CanExecute and Execute. A null
        /// command does nothing.
        /// </summary>
        private static void RaiseCommamd(ICommand command, IInputElement target = null, object parameter = null) {
            if (target != null) {
                if (command is RoutedCommand routedCommand) {
                    RaiseRoutedCommand(routedCommand, target, parameter);
                    return;
                }
            }

            if (command != null && command.CanExecute(parameter)) {
                command.Execute(parameter);
            }
        }
        private static void RaiseRoutedCommand(RoutedCommand command, IInputElement target, object parameter) {
            if (command != null) {
                if (command.CanExecute(parameter, target)) {
                    command.Execute(parameter, target);
                }
            }
        }

        private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            RaiseCommamd(PreviewMouseDownCommand, PreviewMouseDownCommandTarget, PreviewMouseDownCommandParameter);
            // Marking the preview press handled also makes the following MouseLeftButtonDown
            // arrive handled, so AssociatedObjectMouseDown does not run and no capture starts.
            if (HandlePreviewMouseDownEvent) {
                e.Handled = true;
            }
            else {
                PreviewMouseDown();
            }
        }

        private void AssociatedObjectMouseDown(object sender, MouseButtonEventArgs e) {
            // Subscribe returns false when capture was already held or could not be taken; in that
            // case MouseDownCommand is skipped.
            if (Subscribe()) {
                RaiseCommamd(MouseDownCommand);
            }
        }

        private void AssociatedObjectMouseUp(object sender, MouseButtonEventArgs e) {
            if (_subscribed) {
                Unsubscribe();
                // Capture makes the release arrive here even with the pointer outside the element.
                // The hit test at the release point is non-null only when the pointer is over the
                // element, and that picks MouseUpCommand over ReleaseMouseCommand.
                RaiseCommamd(AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject)) != null ? MouseUpCommand : ReleaseMouseCommand);
            }
        }

        private void AssociatedObjectIsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Losing capture for any other reason while a press is active ends the press with
            // ReleaseMouseCommand. Unsubscribe clears _subscribed before releasing, so its own
            // release does not land here.
            if (_subscribed && !(Boolean)e.NewValue) {
                ReleaseSubscription();
            }
        }

        private void WindowKeyDown(object sender, KeyEventArgs e) {
            if (_subscribed) {
                if (e.Key == Key.Escape) {
                    ReleaseSubscription();
                    e.Handled = true;
                }
            }
            else {
                // A handler still hooked after the press ended removes itself on the next key.
                UnsubscribeEscapeHandler();
            }
        }

        private bool Subscribe() {
            // A press that finds capture already held ends that capture and runs
            // ReleaseMouseCommand instead of starting a new one.
            if (AssociatedObject.IsMouseCaptured) {
                ReleaseSubscription();
                return false;
            }

            // CaptureMouse can return false, and then no Escape handler is hooked.
            _subscribed = AssociatedObject.CaptureMouse();
            if (_subscribed) {
                _window = ViewUtilities.GetWindow(AssociatedObject);
                if (_window != null) {
                    _window.PreviewKeyDown += WindowKeyDown;
                }
            }
            return _subscribed;
        }

        private void Unsubscribe() {
            // Cleared first so that the IsMouseCapturedChanged raised by ReleaseMouseCapture sees
            // no active press and does not run ReleaseMouseCommand a second time.
            _subscribed = false;
            UnsubscribeEscapeHandler();
            AssociatedObject.ReleaseMouseCapture();
        }

        private void ReleaseSubscription() {
            Unsubscribe();
            RaiseCommamd(ReleaseMouseCommand);
        }

        private void UnsubscribeEscapeHandler() {
            if (_window != null) {
                _window.PreviewKeyDown -= WindowKeyDown;
                _window = null;
            }
        }

        /// <summary>
        /// Sets the focus scope's logical focus to the element, then back to the element that was
        /// focused in the window, or in the element itself when no window is found. When nothing
        /// was focused, the element keeps the logical focus.
        /// </summary>
        private void PreviewMouseDown() {
            UIElement window = ViewUtilities.GetWindow(AssociatedObject);
            var focusScope = FocusManager.GetFocusScope(window ?? AssociatedObject);
            if (window == null) {
                window = AssociatedObject;
            }

            var currentFocus = FocusManager.GetFocusedElement(window);
            FocusManager.SetFocusedElement(focusScope, AssociatedObject);
            if (currentFocus != null) {
                FocusManager.SetFocusedElement(focusScope, currentFocus);
            }
        }
    }
}
