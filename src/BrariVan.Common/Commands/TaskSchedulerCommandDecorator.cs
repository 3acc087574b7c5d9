/*
 * Makes a wrapped command raise CanExecuteChanged on a chosen TaskScheduler, such as one bound to
 * a UI thread.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Common.Commands
{
    /// <summary>
    /// 可设定TaskScheduler的命令装饰器
    /// </summary>
    public sealed class TaskSchedulerCommandDecorator : BaseCommandDecorator
    {
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// 创建<see cref="TaskSchedulerCommandDecorator"/>的实例。
        /// </summary>
        /// <param name="command">需要装饰的命令对象</param>
        /// <param name="scheduler">任务调度器</param>
        public TaskSchedulerCommandDecorator(ICommand command, TaskScheduler scheduler)
            : base(command)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            _taskFactory = new TaskFactory(scheduler);
        }

        /// <summary>
        /// 通知能否执行命令已发生变化
        /// </summary>
        protected override void OnCanExecuteChanged()
        {
            // Queues the raise as a task and returns without waiting, so subscribers run later on
            // the scheduler rather than on the caller's thread.
            _taskFactory.StartNew(base.OnCanExecuteChanged);
        }
    }
}
