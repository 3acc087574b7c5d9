using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;

namespace GarlaTro.Core.Logging
{
    /// <summary>
    /// Logging scope of one prerequisite provider's evaluation: completed with the provider made,
    /// the error raised, or the callback context of the provider.
    /// </summary>
    public interface IPrerequisiteProviderLoggingScope
        : ILoggingScope<Exception>, ILoggingScope<object>, ILoggingScope<Task<IPrerequisiteCallbackContext>>
    {
    }
}
