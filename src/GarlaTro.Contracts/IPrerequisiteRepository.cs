using System;
using System.Threading.Tasks;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Contracts
{
    /// <summary>       Interface for the pre-requisite repository. </summary>
    public interface IPrerequisiteRepository
    {
        /// <summary>   Query if the prerequisite is registered. </summary>
        ///
        /// <param name="prerequisite"> The pre-requisite. </param>
        ///
        /// <returns>   True if registered; otherwise, False. </returns>
        bool IsRegistered(BasePrerequisite prerequisite);

        /// <summary>
        /// Gets the state of the pre-requisite permitted.
        /// </summary>
        /// <param name="expression">   The pre-requisite. </param>
        /// <returns>   True if permitted; otherwise, False. </returns>
        Task<bool> GetIsPermittedAsync(BasePrerequisiteExpression expression);

        /// <summary>   Gets the state of the pre-requisite permitted. </summary>
        ///
        /// <param name="expression">   The pre-requisite. </param>
        ///
        /// <returns>   True if permitted; otherwise, False. </returns>
        bool GetIsPermitted(BasePrerequisiteExpression expression);

        /// <summary>
        /// Observe the pre-requisite permitted state.
        /// </summary>
        /// <param name="expression">   The pre-requisite. </param>
        /// <returns>   An observable. </returns>
        IObservable<bool> ObservePermission(BasePrerequisiteExpression expression);

        /// <summary>
        /// Gets whether the pre-requisite is faulted.
        /// </summary>
        /// <param name="expression">  The pre-requisite. </param>
        /// <returns>   True if faulted; otherwise, False. </returns>
        Task<bool> GetIsFaultedAsync(BasePrerequisiteExpression expression);
        
        /// <summary>
        /// Gets the specified pre-requisite Value.
        /// </summary>
        /// <typeparam name="T"> The type of the value. </typeparam>
        /// <param name="prerequisite">  The pre-requisite. </param>
        /// <returns>   The value of the pre-requisite. </returns>
        Task<T> GetValueAsync<T>(Prerequisite<T> prerequisite);

        /// <summary>
        /// Gets the specified pre-requisite value.
        ///
        /// Must not be called from the synchronization context.
        /// </summary>
        /// <typeparam name="T">   The type of the value. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        /// <returns>   The value of the pre-requisite. </returns>
        T GetValue<T>(Prerequisite<T> prerequisite);

        /// <summary>
        /// Returns a context giving access to the prerequisites available while the provider
        /// described by the metadata runs.
        /// </summary>
        Task<IPrerequisiteCallbackContext> GetCallbackContextAsync(PrerequisiteMetadata metadata);

        /// <summary>
        /// Creates a repository bound to the given instance context scope, so that lookups through
        /// it resolve instances within that scope.
        /// </summary>
        IPrerequisiteRepository CreateContextRepository(
            IInstanceContextScope instanceContextScope);
    }
}
