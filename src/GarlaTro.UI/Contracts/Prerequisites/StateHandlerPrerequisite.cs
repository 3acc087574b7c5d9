/*
 * Prerequisite keyed by a state key that resolves an IStateHandler<T>. Accept hands the strongly
 * typed instance to the visitor, and every instance converts to the shared
 * StateHandlerPrerequisites.ProviderKey.
 */
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public sealed class StateHandlerPrerequisite<T> : KeyedPrerequisite<StateKey<T>, IStateHandler<T>>, IStateHandlerPrerequisite
    {
        public StateHandlerPrerequisite(StateKey<T> key)
            : base(key)
        {
        }

        public void Accept(IStateHandlerPrerequisiteVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return StateHandlerPrerequisites.ProviderKey;
        }
    }
}
