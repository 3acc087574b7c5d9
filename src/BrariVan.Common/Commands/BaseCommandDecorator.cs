/*
 * Wraps another ICommand so that subclasses can add a condition to CanExecute and change how
 * CanExecuteChanged is raised, while Execute passes straight through. The constructor subscribes
 * to the inner command's CanExecuteChanged. Any change there, and any call to
 * RaiseCanExecuteChanged, goes through the virtual OnCanExecuteChanged. Dispose removes that
 * subscription and then calls DisposeCore for subclass cleanup.
 */
using System;
using System.Windows.Input;
using GarlaTro.UI.Commands;

namespace BrariVan.Common.Commands
{
    /// <summary>
    /// A base class for command decorator objects.
    /// </summary>
    public abstract class BaseCommandDecorator : ICommand, IDisposable
    {
        private readonly ICommand _command;
        /// <summary>
        /// Kept in a field so that Dispose can remove the same Handler instance that the
        /// constructor added.
        /// </summary>
        private readonly WeakEventHandler<EventArgs> _weakEventHandler;

        /// <summary>
        /// 创建<see cref="BaseCommandDecorator"/>的实例。
        /// </summary>
        /// <param name="command">需要装饰的命令对象。</param>
        internal BaseCommandDecorator(ICommand command)
        {
            Guard.ArgumentIsNotNull(command, "command");

            _command = command;
            _weakEventHandler = new WeakEventHandler<EventArgs>(this.OnCommandCanExecuteChanged);
            _command.CanExecuteChanged += _weakEventHandler.Handler;
        }

        /// <summary>
        /// 判断命令有效性发生了变化
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// 获取被装饰的命令对象。
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// 执行命令。
        /// </summary>
        /// <param name="parameter">命令参数。</param>
        public void Execute(object parameter)
        {
            this.Command.Execute(parameter);
        }

        /// <summary>
        /// 判断命令是否有效。
        /// </summary>
        /// <param name="parameter">命令参数。</param>
        /// <returns>true，如果命令有效，否则是false。</returns>
        public bool CanExecute(object parameter)
        {
            // CanExecuteCore is checked first. When it returns false, the inner command's
            // CanExecute is not called and the result is false.
            return this.CanExecuteCore(parameter) && this.Command.CanExecute(parameter);
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        public void Dispose()
        {
            _command.CanExecuteChanged -= _weakEventHandler.Handler;
            // Runs after the inner subscription has been removed, so subclass cleanup happens once
            // forwarding from the inner command has stopped.
            this.DisposeCore();
        }

        /// <summary>
        /// 强制刷新命令有效性。
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// 通知子类执行判断命令有效性的逻辑。
        /// </summary>
        /// <param name="parameter">命令参数。</param>
        /// <returns>true，如果命令有效，否则是false。</returns>
        protected virtual bool CanExecuteCore(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 通知子类做进一步的释放。
        /// </summary>
        protected virtual void DisposeCore()
        {
        }

        /// <summary>
        /// 发出命令有效性改变。
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Overriding this changes both paths: notifications forwarded from the inner command
            // and calls to RaiseCanExecuteChanged.
            CanExecuteChanged.Raise(this, EventArgs.Empty);
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged();
        }
    }
}
