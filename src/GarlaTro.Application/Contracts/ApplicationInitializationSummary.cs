/*
 * Reports the outcome of application initialization: the parameterless constructor leaves the
 * failure null and so means success, while the other constructor requires a failure and so always
 * means failure.
 */
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Application.Contracts
{
    [DataContract(Name = "ApplicationInitializationSummary")]
    public sealed class ApplicationInitializationSummary
    {
        public ApplicationInitializationSummary()
        {
        }

        public ApplicationInitializationSummary(ApplicationInitializationFailure failure)
        {
            Guard.ArgumentIsNotNull(failure, nameof(failure));
            _failure = failure;
        }

        public bool IsSucceeded => _failure == null;

        /// <summary>
        /// IsSucceeded is computed from this field, so a deserialized summary whose Failure is null
        /// reads as succeeded.
        /// </summary>
        [DataMember(Name = "Failure", IsRequired = true, Order = 0)]
        private readonly ApplicationInitializationFailure _failure;

        public ApplicationInitializationFailure Failure => _failure;
    }
}
