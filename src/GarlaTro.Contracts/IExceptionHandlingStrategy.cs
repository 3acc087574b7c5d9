using System;

namespace GarlaTro.Contracts
{
    /// <summary>   Interface for exception handling strategy. </summary>
    public interface IExceptionHandlingStrategy
    {
        /// <summary>   Handles the error. </summary>
        bool HandleError(Exception error);

        /// <summary>   Handle or rethrow. </summary>
        void HandleOrRethrow(Exception error);
    }
}
