/*
 * Carries a stage view model to the controller visitor so it can show that stage.
 */
using GarlaTro.Magneto.ViewModel;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class StageSplashControllerCommand : ISplashControllerCommand
    {
        public StageSplashControllerCommand(IStageViewModel stage)
        {
            // Only the stage is guarded here; the visitor is guarded separately in Accept.
            Guard.ArgumentIsNotNull(stage, "stage");
            this.Stage = stage;
        }

        public IStageViewModel Stage { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
