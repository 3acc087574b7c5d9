/*
 * Contract for one login stage: whether it ends the flow, its context, and the next step.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Login.Core.Steps.Base
{
    public interface IStep
    {
        bool IsTerminal { get; }
        AuthenticationContext AuthenticationContext { get; }
        Task<Step> NextStep(CancellationToken cancellationToken);
    }
}
