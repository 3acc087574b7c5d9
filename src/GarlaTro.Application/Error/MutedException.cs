/*
 * Exception that the unhandled-exception strategy only logs as a warning, without terminating.
 */
namespace GarlaTro.Application.Error
{
    public sealed class MutedException : System.Exception
    {
        public MutedException(string message)
            : base(message)
        {
        }
    }
}
