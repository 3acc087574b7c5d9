using System;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Scaffolding;

using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core
{
    /// <summary>
    /// Provides a default implementation of the <see cref="IPrerequisiteCallbackContext"/> interface.
    /// </summary>
    internal sealed class PrerequisiteCallbackContext
        : BasePrerequisiteCallbackContext
    {
        /// <summary>
        /// All three fields are set once in the constructor and never change, so a context's state
        /// is fixed for its lifetime.
        /// </summary>
        private readonly bool _isPermitted;
        private readonly bool _isFaulted;
        private readonly Task<Exception> _failureReason;

        /// <summary>
        /// Initializes an instance of the <see cref="PrerequisiteCallbackContext"/> class.
        /// </summary>
        /// <param name="repository">
        /// The <see cref="IPrerequisiteRepository"/> that owns this context.
        /// </param>
        /// <param name="contextScope">
        /// The <see cref="IInstanceContextScope"/> in which this context was created.
        /// </param>
        /// <param name="failureReason">
        /// A <see cref="Task"/> that provides the <see cref="Exception"/> that caused the execution to fail.
        /// </param>
        /// <param name="isPermitted">
        /// The value indicating whether the execution of the request is permitted based on the available
        /// <see cref="BasePrerequisite"/> instances.
        /// </param>
        /// <param name="isFaulted">
        /// The value indicates whether the execution of the request failed because of a faulted
        /// <see cref="BasePrerequisite"/> instance.
        /// </param>
        public PrerequisiteCallbackContext(
            IPrerequisiteRepository repository,
            IInstanceContextScope contextScope,
            Task<Exception> failureReason,
            bool isPermitted,
            bool isFaulted)
            : base(repository, contextScope)
        {
            // The failure reason may hold a null exception, but the task itself must exist,
            // because GetFailureReasonAsync returns it directly to callers who await it.
            Guard.ArgumentIsNotNull(failureReason, "failureReason");

            _failureReason = failureReason;
            _isPermitted = isPermitted;
            _isFaulted = isFaulted;
        }

        /// <inheritdoc />
        public override bool IsPermitted
        {
            get { return _isPermitted; }
        }

        /// <inheritdoc />
        public override bool IsFaulted
        {
            get { return _isFaulted; }
        }

        /// <inheritdoc />
        public override bool IsSucceeded
        {
            // Success needs both flags: permitted and faulted together still counts as not
            // succeeded, and not permitted is never success even without a fault.
            get { return _isPermitted && !_isFaulted; }
        }

        /// <inheritdoc />
        public override Task<Exception> GetFailureReasonAsync()
        {
            // The stored task is returned as is on every call, so all callers share its single
            // result rather than a new task each time.
            return _failureReason;
        }
    }
}
