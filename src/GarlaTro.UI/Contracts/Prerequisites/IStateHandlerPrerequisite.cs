/*
 * Visitor pair over state handler prerequisites, whose generic Visit receives the typed
 * prerequisite and so exposes its state type.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public interface IStateHandlerPrerequisite : IPrerequisite
    {
        void Accept(IStateHandlerPrerequisiteVisitor visitor);
    }

    public interface IStateHandlerPrerequisiteVisitor
    {
        void Visit<TState>(StateHandlerPrerequisite<TState> prerequisite);
    }
}
