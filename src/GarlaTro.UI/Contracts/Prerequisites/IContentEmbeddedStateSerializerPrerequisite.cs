/*
 * Lets code holding a non-generic prerequisite reach its content and state type arguments: Accept
 * takes a visitor, whose generic Visit receives the typed prerequisite.
 */
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public interface IContentEmbeddedStateSerializerPrerequisite
    {
        void Accept(IContentEmbeddedStateSerializerPrerequisiteVisitor visitor);
    }

    public interface IContentEmbeddedStateSerializerPrerequisiteVisitor
    {
        void Visit<TContent, TState>(ContentEmbeddedStateSerializerPrerequisite<TContent, TState> prerequisite)
            where TContent : IStateOriginator<TState>;
    }
}
