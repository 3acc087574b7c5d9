/*
 * Outcome of one component's initialization: succeeded when it holds no exception, faulted when it
 * holds a ComponentInitializationException. Instances come only from the static factories, since
 * both constructors are private.
 */
using BrariVan.Common;

namespace GarlaTro.Application.Contracts
{
    public sealed class ComponentInitializationSummary
    {
        /// <summary>
        /// Success carries no state, so CreateSucceded returns this one shared instance every time.
        /// </summary>
        private static readonly ComponentInitializationSummary Succeeded = new ComponentInitializationSummary();

        private ComponentInitializationSummary()
        {
        }

        private ComponentInitializationSummary(ComponentInitializationException failure)
        {
            _failure = failure;
        }

        public bool IsSucceeded => _failure == null;

        private readonly ComponentInitializationException _failure;

        public ComponentInitializationException Failure => _failure;

        public static ComponentInitializationSummary CreateSucceded() => Succeeded;

        /// <summary>
        /// Wraps a blank exception whose Reason and message are empty strings, so IsSucceeded is
        /// false even though no cause is recorded.
        /// </summary>
        public static ComponentInitializationSummary CreateFaulted() => new ComponentInitializationSummary(new ComponentInitializationException());

        public static ComponentInitializationSummary CreateFaulted(ComponentInitializationException failure)
        {
            Guard.ArgumentIsNotNull(failure, nameof(failure));
            return new ComponentInitializationSummary(failure);
        }
    }
}
