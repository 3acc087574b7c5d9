namespace BrariVan.Common.Commands
{
    using System;
    using System.Windows.Input;
    using GarlaTro.UI.Commands;

    /// <summary>
    /// 實行前後通知命令
    /// </summary>
    public sealed class ExecuteNotifyCommand : IExecuteNotifyCommand
    {
        private readonly ICommand _innerCommand;

        /// <summary>
        /// 初始化類 <see cref="ExecuteNotifyCommand"/>
        /// </summary>
        /// <param name="command">可執行的操作</param>
        public ExecuteNotifyCommand(ICommand command)
        {
            Guard.ArgumentIsNotNull(command, "command");
            _innerCommand = command;

            _innerCommand.CanExecuteChanged += new WeakEventHandler<EventArgs>(this.InnerCommandCanExecuteChanged).Handler;
        }

        /// <summary>
        /// 在影響是否應執行命令的當前狀態發生變化時發生。
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// 执行前通知
        /// </summary>
        public event EventHandler BeforeExecute;

        /// <summary>
        /// 执行后通知
        /// </summary>
        public event EventHandler AfterExecute;

        /// <summary>
        /// 定義當命令被調用時所調用的方法。
        /// </summary>
        /// <param name="parameter">
        /// 此命令使用的資料。如果此命令不需要傳遞資料，則可以將該對象設置為空引用 (Visual Basic 中為 Nothing)。
        /// </param>
        public void Execute(object parameter)
        {
            // Order: BeforeExecute, the inner command, then AfterExecute. If the inner command
            // throws, AfterExecute is not raised.
            this.BeforeExecute.Raise(this, EventArgs.Empty);
            _innerCommand.Execute(parameter);
            this.AfterExecute.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// 定義確定此命令是否可在其當前狀態下執行的方法。
        /// </summary>
        /// <returns>
        /// 如果可執行此命令，則為 true，否則為 false。
        /// </returns>
        /// <param name="parameter">
        /// 此命令使用的資料。如果此命令不需要傳遞資料，則可以將該對象設置為空引用 (Visual Basic 中為 Nothing)。
        /// </param>
        public bool CanExecute(object parameter)
        {
            // Availability comes only from the inner command. This wrapper adds no condition of
            // its own.
            return _innerCommand.CanExecute(parameter);
        }

        private void InnerCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // This command is the sender. The inner command's event args are passed on unchanged.
            this.CanExecuteChanged.Raise(this, e);
        }
    }
}
