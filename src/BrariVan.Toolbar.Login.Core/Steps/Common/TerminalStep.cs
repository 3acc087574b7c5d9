/*
 * Marks the end of a run. IsTerminal is true, so the state machine stops looping and returns this
 * step's context; NextStep throws NotSupportedException if it is ever awaited.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class TerminalStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<TerminalStep>();

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            throw new System.NotSupportedException("There is no next step because current step is a terminal one");
        }

        public override bool IsTerminal => true;
        public TerminalStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
