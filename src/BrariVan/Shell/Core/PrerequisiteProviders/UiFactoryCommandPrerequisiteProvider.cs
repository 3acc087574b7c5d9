/*
 * Supplies ICommand objects that create user interface components through an IUiFactory. GetValue
 * resolves the factory synchronously from the repository using the prerequisite's key, and wraps
 * it in a new Command on each call. Executing the command picks a region key from its parameter
 * and starts the factory's creation. Any fault from that creation is passed to the exception
 * strategy in a continuation on the background task factory.
 */
namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Controllers;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A synchronous prerequisite provider for creating ui ui factory commands
    /// </summary>
    public sealed class UiFactoryCommandPrerequisiteProvider : ISyncKeyedPrerequisiteProvider<Prerequisite<IUiFactory>, ICommand>
    {
        private readonly IExceptionHandlingStrategy _exceptionStrategy;
        private readonly IPrerequisiteRepository _repository;
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiFactoryCommandPrerequisiteProvider"/> class.
        /// </summary>
        /// <param name="exceptionStrategy">
        /// The exception strategy to use
        /// </param>
        /// <param name="repository">
        /// The prerequisite repository to use
        /// </param>
        /// <param name="scheduler">
        /// The background task scheduler to use
        /// </param>
        public UiFactoryCommandPrerequisiteProvider(IExceptionHandlingStrategy exceptionStrategy, IPrerequisiteRepository repository, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            // exceptionStrategy is not checked here. The Command constructor guards it, so a null
            // strategy is rejected only when GetValue builds a Command.
            _exceptionStrategy = exceptionStrategy;
            _repository = repository;
            // Wraps the background scheduler, so the error-handling continuations in Command are
            // scheduled on it.
            _taskFactory = new TaskFactory(scheduler);
        }

        /// <inheritdoc />
        public ICommand GetValue(IKeyedPrerequisite<Prerequisite<IUiFactory>> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // The factory is resolved at this point, so each returned command keeps the instance
            // obtained by this call.
            IUiFactory uiFactory = _repository.GetValue(prerequisite.Key);

            return new Command(_exceptionStrategy, uiFactory, _taskFactory);
        }

        private sealed class Command : ICommand
        {
            private readonly IUiFactory _uiFactory;
            private readonly IExceptionHandlingStrategy _exceptionStrategy;
            private readonly TaskFactory _taskFactory;

            public Command(IExceptionHandlingStrategy exceptionStrategy, IUiFactory uiFactory, TaskFactory taskFactory)
            {
                Guard.ArgumentIsNotNull(exceptionStrategy, "exceptionStrategy");
                Guard.ArgumentIsNotNull(uiFactory, "uiFactory");
                Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

                _uiFactory = uiFactory;
                _taskFactory = taskFactory;
                _exceptionStrategy = exceptionStrategy;
            }

            /// <summary>
            /// CanExecute always returns true, so there is nothing to report; added handlers are
            /// discarded and never raised.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add
                {
                }

                remove
                {
                }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // Execute returns without waiting. The continuation runs after creation ends and
                // acts only when the task faulted, handing its AggregateException to the strategy.
                // A cancelled or successful task leaves Exception null and is ignored.
                CreateAsync(parameter).ContinueWith(
                    task =>
                        {
                            if (task.Exception != null)
                            {
                                _exceptionStrategy.HandleOrRethrow(task.Exception);
                            }
                        },
                    _taskFactory);
            }

            /// <summary>
            /// A UiKey is used as is, a controller supplies its ComponentKey, and anything else,
            /// including null, yields UiKey.Empty.
            /// </summary>
            private static UiKey GetRegionKey(object parameter)
            {
                if (parameter is UiKey)
                {
                    return (UiKey)parameter;
                }

                IController controller = parameter as IController;

                if (controller == null)
                {
                    return UiKey.Empty;
                }

                return controller.ComponentKey;
            }

            private Task CreateAsync(object parameter)
            {
                UiKey regionKey = GetRegionKey(parameter);

                // An empty key, for example from a null parameter, makes the command call the
                // parameterless CreateAsync instead of the keyed overload.
                if (!regionKey.IsEmpty)
                {
                    return _uiFactory.CreateAsync(regionKey);
                }

                return _uiFactory.CreateAsync();
            }
        }
    }
}
