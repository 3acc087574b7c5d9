/*
 * Holds the single provider key shared by all state handler prerequisites, built from a nested
 * enum value only this class can name.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Contracts.Prerequisites
{
    public static class StateHandlerPrerequisites
    {
        public static readonly Prerequisite<object> ProviderKey = new KeyedPrerequisite<Prerequisites, object>(Prerequisites.StateHandler);

        enum Prerequisites
        {
            StateHandler
        }
    }
}
