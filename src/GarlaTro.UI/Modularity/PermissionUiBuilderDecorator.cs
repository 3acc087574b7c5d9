/*
 * Wraps another IUiBuilder so that building waits for a permission task to finish and is refused
 * when that task has an exception. Component and layout registration, and both building-task
 * getters, pass straight through to the inner builder without waiting. Only BuildAsync is gated,
 * and its continuations run on the scheduler given at construction.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity
{
    internal sealed class PermissionUiBuilderDecorator : IUiBuilder
    {
        private readonly IUiBuilder _uiBuilder;
        private readonly Task _permissionTask;
        private readonly TaskScheduler _taskScheduler;
        private readonly TaskContinuation _taskContinuation;

        public PermissionUiBuilderDecorator( IUiBuilder uiBuilder, Task permissionTask, TaskScheduler taskScheduler )
        {
            Guard.ArgumentIsNotNull( uiBuilder, "uiBuilder" );
            Guard.ArgumentIsNotNull( permissionTask, "permissionTask" );
            _uiBuilder = uiBuilder;
            _permissionTask = permissionTask;
            _taskScheduler = taskScheduler;
            // Built over the same scheduler as the permission continuation, so both steps of
            // BuildAsync share it.
            _taskContinuation = new TaskContinuation( taskScheduler );
        }

        public void AddComponent( ComponentMetadata component )
        {
            _uiBuilder.AddComponent( component );
        }

        public void AddComponentLayout( UiComponentLayout componentLayout )
        {
            _uiBuilder.AddComponentLayout( componentLayout );
        }

        public Task BuildAsync()
        {
            // Once the permission task finishes, a task without an exception starts the inner
            // build. Otherwise the result is a faulted task whose InvalidOperationException wraps
            // the permission failure. Unwrap flattens the nested Task<Task>, so the caller sees
            // the inner build's own outcome.
            Func<Task> buildAsyncCallback = ( ) => _permissionTask.ContinueWith( t => t.Exception == null
                                                                                          ? _uiBuilder.BuildAsync( )
                                                                                          : ThreadingExtensions.FromException<bool>( new InvalidOperationException( "Ui builder is not permitted",
                                                                                                                                                                    t.Exception ) ), _taskScheduler ).Unwrap( _taskScheduler );

            // The callback is handed to the TaskContinuation, which decides when it runs. The
            // permission check is not started directly here.
            return _taskContinuation.Continue( buildAsyncCallback );
        }

        public Task<bool> GetBuildingComponentsTask( )
        {
            return _uiBuilder.GetBuildingComponentsTask( );
        }

        public Task<bool> GetBuildingFactoriesTask( )
        {
            return _uiBuilder.GetBuildingFactoriesTask( );
        }
    }
}
