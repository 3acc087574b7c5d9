/*
 * Builds timeout task factories whose timeout comes from the repository, and also serves as the
 * source of the timeout tasks they race against. GetValueAsync resolves the TimeSpan prerequisite
 * asynchronously, then creates a TimeoutTaskFactory and passes itself in. Each timeout task is
 * therefore a delay of the resolved span.
 */
namespace GarlaTro.Infrastructure.Threading
{
    using BrariVan.Common;
    using BrariVan.Common.Extensions;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;

    using System;
    using System.Threading.Tasks;

    internal sealed class TimeoutTaskFactoryProvider : IKeyedPrerequisiteProvider< Prerequisite< TimeSpan >,
        Contracts.ITimeoutTaskFactory >, IFactory< TimeSpan, Task >
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly TaskFactory _taskFactory;

        public TimeoutTaskFactoryProvider( IPrerequisiteRepository repository, TaskFactory taskFactory )
        {
            Guard.ArgumentIsNotNull( repository, "repository" );
            Guard.ArgumentIsNotNull( taskFactory, "taskFactory" );

            _repository = repository;
            _taskFactory = taskFactory;
        }

        public Task Create( TimeSpan param )
        {
            // The returned task completes once param has elapsed; it carries no result.
            return ThreadingExtensions.Delay( param );
        }

        public Task< Contracts.ITimeoutTaskFactory > GetValueAsync( IKeyedPrerequisite< Prerequisite< TimeSpan > >
            prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );
            Guard.ArgumentIsNotNull( prerequisite.Key, "prerequisite.Key" );

            // The continuation is scheduled on the factory's scheduler; if the lookup failed,
            // task.Result rethrows and the returned task faults.
            var timeout = _repository.GetValueAsync( prerequisite.Key ).ContinueSynchronouslyWith< TimeSpan, Contracts.ITimeoutTaskFactory >( task =>
                new TimeoutTaskFactory( task.Result, this, _taskFactory ),
                _taskFactory.Scheduler );

            return timeout;
        }
    }
}
