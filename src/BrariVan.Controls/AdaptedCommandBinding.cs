/*
 * Adapts a WPF RoutedCommand to a view-model ICommand. The CommandBinding it builds sends
 * CanExecute and Executed for Command first to AdaptedCommand; when that is absent or declines, it
 * re-raises the routed command on BubbledCommandTarget. Command must be set before CommandBinding
 * is first read, because the binding is created lazily from it and then kept for the life of the
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;

namespace BrariVan.Controls
{
    public class AdaptedCommandBinding : Freezable
    {
        public static readonly DependencyProperty AdaptedCommandProperty =
            DependencyProperty.Register("AdaptedCommand", typeof (ICommand), typeof (AdaptedCommandBinding));

        public static readonly DependencyProperty BubbledCommandTargetProperty =
            DependencyProperty.Register("BubbledCommandTarget", typeof (IInputElement), typeof (AdaptedCommandBinding));

        /// <summary>
        /// Adding an owner to FrameworkElement's inheritable DataContext property lets the value
        /// flow into this Freezable when it sits in an inheritance context, such as an
        /// AdaptedCommandBindingList attached to an element. Bindings on AdaptedCommand and
        /// BubbledCommandTarget can then resolve against that element's data.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty = FrameworkElement.DataContextProperty.AddOwner(
            typeof (AdaptedCommandBinding));

        /// <summary>
        /// Built on the first read of CommandBinding, and the same instance is returned afterwards,
        /// so a caller can later remove exactly the binding it added.
        /// </summary>
        private readonly Lazy<CommandBinding> _commandBinding;

        private RoutedCommand _command;

        public AdaptedCommandBinding()
        {
            _commandBinding = new Lazy<CommandBinding>(CreateCommandBinding);
        }

        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }

        public CommandBinding CommandBinding => _commandBinding.Value;

        public RoutedCommand Command
        {
            get => _command;
            set
            {
                // The lazily built CommandBinding captures whichever Command is present when it is
                // created, and the current value is passed to Guard.IsNull before being replaced.
                Guard.IsNull(_command);

                _command = value;
            }
        }

        public ICommand AdaptedCommand
        {
            get => (ICommand) GetValue(AdaptedCommandProperty);
            set => SetValue(AdaptedCommandProperty, value);
        }

        public IInputElement BubbledCommandTarget
        {
            get => (IInputElement) GetValue(BubbledCommandTargetProperty);
            set => SetValue(BubbledCommandTargetProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AdaptedCommandBinding();
        }

        private CommandBinding CreateCommandBinding()
        {
            Guard.IsNotNull(Command);

            return new CommandBinding(Command, Execute, CanExecute);
        }

        private void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: AdaptedCommand is null and BubbledCommandTarget is set, so canExecute
            // starts false and the answer comes from the routed command's CanExecute evaluated
            // against that target. With both null, the command is disabled.
            var canExecute = AdaptedCommand != null && AdaptedCommand.CanExecute(e.Parameter);
            if (!canExecute && BubbledCommandTarget != null)
                if (e.Command is RoutedCommand routedCommand)
                    canExecute = routedCommand.CanExecute(e.Parameter, BubbledCommandTarget);

            e.CanExecute = canExecute;
        }

        /// <summary>
        /// One step runs, in the same order as CanExecute: the view-model command when it can
        /// execute, otherwise the same routed command re-raised on BubbledCommandTarget.
        /// </summary>
        private void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute is checked again here, so a view-model command that has become
            // unavailable since the query falls through to the bubbled target.
            if (AdaptedCommand != null && AdaptedCommand.CanExecute(e.Parameter))
                AdaptedCommand.Execute(e.Parameter);
            else if (BubbledCommandTarget != null)
                if (e.Command is RoutedCommand routedCommand)
                    routedCommand.Execute(e.Parameter, BubbledCommandTarget);
        }
    }
}
