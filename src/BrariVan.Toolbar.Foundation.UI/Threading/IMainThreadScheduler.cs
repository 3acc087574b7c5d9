using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Threading
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IMainThreadScheduler
    {
        /// <summary>
        /// Runs synchronously on the UI thread and blocks the caller until done.
        /// </summary>
        void Invoke(Action action);
        T Invoke<T>(Func<T> function);

        /// <summary>
        /// Invokes given action in UI thread.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        Task InvokeAsync(Action action);

        /// <summary>
        /// Invokes given function in UI thread.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        Task<T> InvokeAsync<T>(Func<T> func);

        /// <summary>
        /// Schedules given action in UI dispatcher queue.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        Task ScheduleAsync(Action action);

        /// <summary>
        /// Invokes given action in UI thread and returns a task.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        Task InvokeAsync(Func<Task> action);

        /// <summary>
        /// Invokes given action in UI thread and returns a task.
        /// </summary>
        /// <param name="action"></param>
        Task<T?> InvokeAsync<T>(Func<Task<T?>> action);

        /// <summary>
        /// True once the UI dispatcher has begun shutting down, after which work may no longer run.
        /// </summary>
        bool HasShutdownStarted { get; }
    }
}
