/*
 * Pairs an entry point instance id with the inactivity action for it. Both properties are assigned
 * only in the constructor.
 */
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    public class MagnetoInactivityEvent
    {
        public string EntryPointInstanceId { get; private set; }
        public InactivityActionType ActionType { get; private set; }

        public MagnetoInactivityEvent(string entryPointInstanceId, InactivityActionType actionType)
        {
            this.EntryPointInstanceId = entryPointInstanceId;
            this.ActionType = actionType;
        }
    }
}
