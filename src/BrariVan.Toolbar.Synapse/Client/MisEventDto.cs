/*
 * Carries one event as an application name, an event type and a string-to-string property
 * dictionary, all set once by the constructor and read-only outside the class.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Synapse.Client
{
    public class MisEventDto
    {
        public MisEventDto(string applicationName, string eventType,
            IDictionary<string, string> properties)
        {
            ApplicationName = applicationName;
            EventType = eventType;
            // The caller's dictionary reference is kept, not copied, and nothing here checks it
            // for null.
            Properties = properties;
        }

        public string ApplicationName
        {
            get;
            private set;
        }

        public string EventType
        {
            get;
            private set;
        }

        public IDictionary<string, string> Properties
        {
            get;
            private set;
        }
    }
}
