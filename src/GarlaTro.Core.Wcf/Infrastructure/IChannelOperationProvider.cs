/*
 * Returns a new disposable channel operation for contract T on each call.
 */
namespace GarlaTro.Core.Wcf.Infrastructure
{
    public interface IChannelOperationProvider<T>
    {
        IChannelOperation<T> CreateOperation();
    }
}
