using System.Threading.Tasks;

namespace GarlaTro.Infrastructure.Contracts
{
    public interface ITimeoutTaskFactory
    {
        /// <summary>
        /// Wraps the given task using the factory's timeout.
        /// </summary>
        Task<T> Create<T>(Task<T> task);
    }
}
