using System;
using System.Windows;
using System.Windows.Input;
using BrariVan.MouseKeyboardHelper;
using BrariVan.Controls.Hooks;
using Microsoft.Xaml.Behaviors;
using Forms = System.Windows.Forms;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Runs Command when the left button is clicked anywhere outside the associated element while
    /// it is visible.
    /// </summary>
    public class CommandOnOuterClickBehavior : Behavior<FrameworkElement>
    {
        #region Static Fields

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command", typeof(ICommand), typeof(CommandOnOuterClickBehavior), new UIPropertyMetadata(null));

        public static readonly DependencyProperty AdditionalConditionProperty =
            DependencyProperty.Register(
                "AdditionalCondition", typeof(bool?), typeof(CommandOnOuterClickBehavior), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter", typeof(object), typeof(CommandOnOuterClickBehavior), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(
                "Enabled", typeof(bool), typeof(CommandOnOuterClickBehavior), new UIPropertyMetadata(true));

        #endregion

        #region Fields

        private bool _isHooked;

        #endregion

        #region Public Properties

        /// <summary>
        /// ICommand property definition
        /// </summary>
        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        ///   Optional chance to introduce another boolean condition for executing the command.
        /// </summary>
        public bool? AdditionalCondition
        {
            get => (bool?) GetValue(AdditionalConditionProperty);
            set => SetValue(AdditionalConditionProperty, value);
        }

        /// <summary>
        /// Parameter definition
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether enabled.
        /// </summary>
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        #endregion

        #region Method Overrides
        /// <summary>
        /// Hooks on MouseDown event
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            GlobalHook.MouseDown += OnMouseDown;
            AssociatedObject.Unloaded += OnUnloaded;
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        ///   Register / Unregister (depending if popup is visible) to hooked MouseButton events to close the popup when clicked outside of the popup.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject.IsVisible)
            {
                if (!_isHooked)
                {
                    _isHooked = true;
                    if (Enabled)
                    {
                        GlobalHook.AddGlobalHook();
                    }
                }
            }
            else
            {
                if (_isHooked)
                {
                    if (Enabled)
                    {
                        GlobalHook.RemoveGlobalHook();
                    }
                    _isHooked = false;
                }
            }
        }

        /// <summary>
        ///   Make sure we remove any hooks on the UnLoaded event as well.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CleanUpBehavior();
        }

        /// <summary>
        ///   If the mouse is not within the element and the visibility is set to Visible then execute the command.
        /// </summary>
        private void OnMouseDown(MouseEventExtArgs e)
        {
            // Only a completed left click counts, and only while Visibility is Visible.
            if (Enabled && AssociatedObject.Visibility == Visibility.Visible &&
                e.Button == Forms.MouseButtons.Left &&
                e.Clicked)
            {
                // A null AdditionalCondition means no extra condition; false suppresses the
                // command.
                if (AdditionalCondition == null || AdditionalCondition.Value)
                {
                    // The command is queued on the dispatcher, so it runs after the hook callback
                    // returns rather than inside it.
                    if (!AssociatedObject.IsMouseOver)
                        Dispatcher.BeginInvoke(new Action(ExecuteCommand));
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops listening for MouseDown events
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            CleanUpBehavior();
        }

        /// <summary>
        /// Only event subscriptions are removed here; the global hook added on visibility is
        /// released only in OnIsVisibleChanged.
        /// </summary>
        private void CleanUpBehavior()
        {
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
            AssociatedObject.Unloaded -= OnUnloaded;
            GlobalHook.MouseDown -= OnMouseDown;
        }

        /// <summary>
        /// Executes the command, if it is set.
        /// </summary>
        private void ExecuteCommand()
        {
            // CanExecute is not consulted; a set command always executes.
            if (Command != null)
                Command.Execute(CommandParameter);
        }
    }
}
