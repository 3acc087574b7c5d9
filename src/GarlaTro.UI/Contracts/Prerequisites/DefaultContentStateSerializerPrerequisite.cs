/*
 * Prerequisite keyed by a TContent value that resolves a serializer between TContent and
 * ParameterStateContainer. Every instance converts to
 * WellKnownUiPrerequisites.DefaultComponentSerializer, so one provider serves all content types.
 */
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public class DefaultContentStateSerializerPrerequisite<TContent> :
        KeyedPrerequisite<TContent, IComponentStateSerializer<TContent,ParameterStateContainer>>
    {
        protected override BasePrerequisite ConvertToProviderKey()
        {
            return WellKnownUiPrerequisites.DefaultComponentSerializer;
        }
    }
}
