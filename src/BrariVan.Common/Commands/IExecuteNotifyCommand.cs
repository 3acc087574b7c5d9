namespace BrariVan.Common.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// 带执行前后通知功能的命令
    /// </summary>
    public interface IExecuteNotifyCommand : ICommand
    {
        /// <summary>
        /// 实行前可通知
        /// </summary>
        event EventHandler BeforeExecute;

        /// <summary>
        /// 实行后可通知
        /// </summary>
        event EventHandler AfterExecute;
    }
}
