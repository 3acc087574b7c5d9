using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the asynchronous prerequisite provider. </summary>
    /// <typeparam name="TPrerequisite"> Type of the prerequisite. </typeparam>
    public sealed class PrerequisiteProvider<TPrerequisite> : IPrerequisiteProvider<TPrerequisite>
    {
        /// <summary>
        /// Every constructor is normalised to this one delegate, so GetValueAsync has a single
        /// path.
        /// </summary>
        private readonly Func<IPrerequisite, Task<TPrerequisite>> _prerequisiteTaskFunc;

        /// <summary> Initializes a new instance of the PrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisiteTask">
        /// The prerequisite task.
        /// </param>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public PrerequisiteProvider(Task<TPrerequisite> prerequisiteTask)
        {
            Guard.ArgumentIsNotNull(prerequisiteTask, nameof(prerequisiteTask));

            // The same task instance is returned on every call; its result is produced once and
            // shared by all callers.
            _prerequisiteTaskFunc = _ => prerequisiteTask;
        }

        /// <summary> Initializes a new instance of the PrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisiteFunc">
        /// The prerequisite function.
        /// </param>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public PrerequisiteProvider(Func<Task<TPrerequisite>> prerequisiteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, nameof(prerequisiteFunc));

            // The factory runs on every call, so each request gets a fresh task.
            _prerequisiteTaskFunc = _ => prerequisiteFunc();
        }

        /// <summary> Initializes a new instance of the PrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisiteFunc">
        /// The prerequisite function.
        /// </param>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public PrerequisiteProvider(Func<IPrerequisite, Task<TPrerequisite>> prerequisiteFunc)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, nameof(prerequisiteFunc));

            _prerequisiteTaskFunc = prerequisiteFunc;
        }

        /// <summary> Initializes a new instance of the PrerequisiteProvider{TPrerequisite} class. </summary>
        /// <param name="prerequisiteFunc">
        /// The prerequisite function.
        /// </param>
        /// <param name="scheduler">
        /// The task Scheduler.
        /// </param>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public PrerequisiteProvider(Func<TPrerequisite> prerequisiteFunc, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(prerequisiteFunc, nameof(prerequisiteFunc));

            // A new task is started on the given scheduler at each call; the scheduler itself is
            // not checked for null here.
            _prerequisiteTaskFunc = _ => Task.Factory.StartNew(prerequisiteFunc, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        #region IPrerequisiteProvider<TPrerequisite> Members

        /// <summary> Gets the prerequisite. </summary>
        /// <param name="prerequisite">
        /// The prerequisite.
        /// </param>
        /// <returns> The prerequisite value. </returns>
        /// <exception cref="ArgumentException"> Thrown when one or more required arguments are null. </exception>
        public Task<TPrerequisite> GetValueAsync(IPrerequisite prerequisite)
        {
            // The prerequisite is required even when the stored delegate ignores it.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // A delegate that returns null gives a null task to the caller.
            return _prerequisiteTaskFunc(prerequisite);
        }

        #endregion
    }
}
