// GarlaTro.Magneto.New.Controllers.TaskSchedulerSplashController: the splash controller's scheduler
// decorator (SplashScreenService wraps the controller with the splash thread's scheduler).
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.Magneto.New.Controllers.Events;

namespace GarlaTro.Magneto.New.Controllers
{
    /// <summary>
    /// Runs each command on the given scheduler (the splash window's thread), one after another in
    /// the order they came; callers on any thread return at once.
    /// </summary>
    internal sealed class TaskSchedulerSplashController : ISplashController
    {
        private static readonly ILog Logger = LogManager.GetLogger<TaskSchedulerSplashController>();

        private readonly ISplashController _target;

        private readonly TaskFactory _taskFactory;

        public TaskSchedulerSplashController(ISplashController target, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(target, "target");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            _target = target;
            _taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, scheduler);
        }

        public void Execute(ISplashControllerCommand command)
        {
            Guard.ArgumentIsNotNull(command, "command");
            _taskFactory
                .StartNew(() => _target.Execute(command))
                .ContinueWith(
                    task => Logger.ErrorFormat("Splash controller failed to execute {0}", task.Exception, command),
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        public IDisposable Subscribe(IObserver<ISplashControllerEvent> observer)
        {
            return _target.Subscribe(observer);
        }
    }
}
