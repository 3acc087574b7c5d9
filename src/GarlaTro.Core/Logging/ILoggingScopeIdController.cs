/*
 * Tracks the current logging scope id and hands out new ones.
 */
namespace GarlaTro.Core.Logging
{
    internal interface ILoggingScopeIdController
    {
        int CurrentScopeId { get; }
        void BeginScope(int scopeId);
        int EndScope();
        int GenerateScopeId();
    }
}
