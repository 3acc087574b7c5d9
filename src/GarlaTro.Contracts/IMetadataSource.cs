using System;
using System.Threading.Tasks;
using BrariVan.Common;

namespace GarlaTro.Contracts
{
    /// <summary>   Interface for metadata source. </summary>
    public interface IMetadataSource : IObservable<IMetadataProvider>
    {
        /// <summary>   Connects metadata source. </summary>
        ///
        /// <param name="batchProvider">    The batch provider. </param>
        ///
        /// <returns>   A <see cref="Task"/> to wait for completion. </returns>
        Task Connect(IFactory<IDisposable> batchProvider);
    }
}
