/*
 * Adds an observable boolean as an extra CanExecute condition on a wrapped command. Each value the
 * observable pushes is stored, and CanExecuteChanged is raised only when it differs from the
 * stored one. An error counts as false. Disposing the decorator also ends the subscription.
 */
namespace BrariVan.Common.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// 可观察属性的命令装饰器
    /// </summary>
    public sealed class ObservableCommandDecorator : BaseCommandDecorator, IObserver<bool>
    {
        private readonly IDisposable _subscription;
        private readonly WeakAction<bool> _weakAction;
        /// <summary>
        /// Null until the first value arrives, so CanExecuteCore reports false until the observable
        /// pushes true.
        /// </summary>
        private bool? _canExecute;

        /// <summary>
        /// 创建<see cref="ObservableCommandDecorator"/>的实例。
        /// </summary>
        /// <param name="command">被装饰的命令对象</param>
        /// <param name="observable">订阅的observable对象</param>
        public ObservableCommandDecorator(ICommand command, IObservable<bool> observable)
            : base(command)
        {
            Guard.ArgumentIsNotNull(observable, "observable");

            // Must be assigned before Subscribe, because this object serves as the lock if the
            // observable pushes a value during subscription.
            _weakAction = new WeakAction<bool>(this.UpdateCanExecuteChanged);
            _subscription = observable.Subscribe(this);
        }

        void IObserver<bool>.OnNext(bool value)
        {
            this.UpdateCanExecuteChanged(value);
        }

        void IObserver<bool>.OnError(Exception error)
        {
            this.UpdateCanExecuteChanged(false);
        }

        void IObserver<bool>.OnCompleted()
        {
        }

        /// <summary>
        /// 指导子类检查 Observable 传来的决定命令是否能执行的值。
        /// </summary>
        /// <returns>
        /// true，命令有效，否则是 false。
        /// </returns>
        protected override bool CanExecuteCore(object parameter)
        {
            lock (_weakAction)
            {
                return _canExecute == true;
            }
        }

        /// <summary>
        /// 指导子类做进一步的释放工作。
        /// </summary>
        protected override void DisposeCore()
        {
            _subscription.Dispose();
        }

        private void UpdateCanExecuteChanged(bool value)
        {
            bool needNotify;

            lock (_weakAction)
            {
                // The first value always notifies, since null differs from both true and false.
                needNotify = (_canExecute != value);
                _canExecute = value;
            }

            // Raised after the lock is released, so subscribers' handlers run without holding it.
            if (needNotify)
            {
                this.OnCanExecuteChanged();
            }
        }
    }
}
