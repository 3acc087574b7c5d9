using System;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// Provides access to pre-requisites witch are available within the callback context
    /// of a pre-requisite provider call.
    /// </summary>
    public interface IPrerequisiteCallbackContext
    {
        /// <summary>
        /// Gets a value indicating whether this instance is permitted.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is permitted; otherwise, <c>false</c>.
        /// </value>
        bool IsPermitted { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is faulted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is faulted; otherwise, <c>false</c>.
        /// </value>
        bool IsFaulted { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is available; otherwise, <c>false</c>.
        /// </value>
        bool IsSucceeded { get; }

        /// <summary>
        /// Gets the specified pre-requisite value.
        /// </summary>
        /// <typeparam name="T">   The type of the value. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        /// <returns>   The value of the pre-requisite. </returns>
        T Get<T>(Prerequisite<T> prerequisite);

        /// <summary>
        /// Gets the specified pre-requisite value provider.
        /// </summary>
        /// <typeparam name="T">   The type of the value. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        /// <returns>   The value of the pre-requisite. </returns>
        IPrerequisiteValueProvider<T> GetProvider<T>(Prerequisite<T> prerequisite);

        /// <summary>
        /// Gets the specified keyed pre-requisite value provider.
        /// </summary>
        /// <typeparam name="TKey">   Type of the key. </typeparam>
        /// <typeparam name="TPrerequisite">   Type of the pre-requisite. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        /// <returns>   The value of the pre-requisite. </returns>
        IKeyedPrerequisiteValueProvider<TKey, TPrerequisite> GetProvider<TKey, TPrerequisite>(
            KeyedPrerequisite<TKey, TPrerequisite> prerequisite);

        /// <summary>
        /// Gets the failure reason.
        /// </summary>
        Task<Exception> GetFailureReasonAsync();
    }
}
