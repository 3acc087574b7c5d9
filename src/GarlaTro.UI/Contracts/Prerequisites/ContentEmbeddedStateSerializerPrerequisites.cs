/*
 * Holds the single provider key shared by content-embedded state serializer prerequisites, keyed
 * on a value of a nested enum that only this class can name.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public static class ContentEmbeddedStateSerializerPrerequisites
    {
        public static readonly Prerequisite<object> ProviderKey = new KeyedPrerequisite<Prerequisites, object>(Prerequisites.ProviderKey);

        enum Prerequisites
        {
            ProviderKey
        }
    }
}
