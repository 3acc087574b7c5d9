/*
 * Builds a view model for a stage by visiting it: Create stores the target, the stage calls back
 * the matching Visit, and that Visit leaves the result in a field. The shared fields make Create
 * unfit for concurrent or reentrant use.
 */
using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.ViewModel;


namespace GarlaTro.Magneto.Model.Stage
{
    internal class StageViewModelFactory : IStageVisitor, IStageViewModelFactory
    {
        private IStageViewModel _result;

        private IUnitProgress _target;

        public void Visit(IFiniteStage stage)
        {
            // A null target falls back to the stage's own progress units.
            _target = _target ?? stage.ProgressUnits;
            _result = new StageViewModel(stage.Message, stage.ProgressUnits, _target);
        }

        /// <see cref="IStageVisitor.Visit(IIndefiniteStage)"/>
        public void Visit(IIndefiniteStage stage)
        {
            _result = new StageViewModel(stage.Message);
        }

        /// <see cref="IStageViewModelFactory.Create"/>
        public IStageViewModel Create(IStage stage, IUnitProgress targetProgress)
        {
            _result = null;
            _target = targetProgress;
            stage.AcceptVisitor(this);
            // Stays null if the stage calls neither Visit.
            return _result;
        }
    }
}
