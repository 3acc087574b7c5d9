/*
 * Adds completion with a typed result to a logging scope.
 */
namespace GarlaTro.Core.Logging
{
    public interface ILoggingScope<in TResult> : ILoggingScope
    {
        void Complete(TResult result);
    }
}
