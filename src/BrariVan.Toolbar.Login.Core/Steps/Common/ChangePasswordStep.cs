/*
 * Step for a required password change; it defines only a constructor, so all of its behaviour
 * comes from Step.
 */
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class ChangePasswordStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<ChangePasswordStep>();

        public ChangePasswordStep(IStepFactory stepFactory, AuthenticationContext authenticationContext) : base(stepFactory, authenticationContext)
        {
        }
    }
}
