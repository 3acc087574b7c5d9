using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provider interface for Application
    /// </summary>
    public interface IMultiMachineServiceProvider
    {
        /// <summary>
        ///     Try send a request containing a byte array over the multi machine service
        /// </summary>
        /// <param name="currentBrokerId">The current broker identifier.</param>
        /// <param name="remoteBrokerId">The remote broker identifier.</param>
        /// <param name="bytes">A byte array with the serialized request data.</param>
        /// <returns><c>True</c> when the request was send to another broker instance; otherwise <c>false</c>.</returns>
        Task<bool> TrySendRequest(string currentBrokerId, string remoteBrokerId, byte[] bytes);
    }
}
