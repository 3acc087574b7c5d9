/*
 * Prerequisite keyed by a state key that resolves a serializer between TContent and
 * ContentStateContainer, where TContent must originate TState. Accept passes both type arguments
 * to the visitor's generic Visit, so the visitor gets them without reflection. Every instance,
 * whatever its key, converts to the one shared
 * ContentEmbeddedStateSerializerPrerequisites.ProviderKey.
 */
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class ContentEmbeddedStateSerializerPrerequisite<TContent, TState> :
        KeyedPrerequisite<StateKey<TState>, IComponentStateSerializer<TContent,ContentStateContainer>>, IContentEmbeddedStateSerializerPrerequisite
        where TContent : IStateOriginator<TState>
    {
        public ContentEmbeddedStateSerializerPrerequisite(StateKey<TState> stateKey)
            : base(stateKey)
        {
        }

        public void Accept(IContentEmbeddedStateSerializerPrerequisiteVisitor visitor)
        {
            visitor.Visit<TContent, TState>(this);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ContentEmbeddedStateSerializerPrerequisites.ProviderKey;
        }
    }
}
