using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provides infrastructure related to Citrix.
    /// </summary>
    public interface ICitrixServiceProvider
    {
        /// <summary>
        /// Determines whether the current runtime is a Citrix session.
        /// </summary>
        /// <returns><c>true</c> if the current runtime is a Citrix session; otherwise <c>false</c>.</returns>
        Task<bool> IsCitrixSession();

        /// <summary>
        /// Determines whether the current runtime is connected to another session.
        /// </summary>
        /// <returns><c>true</c> if the current runtime is a Citrix session and is connected to another session; otherwise <c>false</c>.</returns>
        Task<bool> IsConnected();

        /// <summary>
        /// Stream of Citrix connection updates.
        /// </summary>
        /// <returns>An <see cref="IObservable{T}" /> to stream updates.</returns>
        IObservable<bool> IsConnectedStream();
    }
}
