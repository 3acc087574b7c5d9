/*
 * Base for the autopush event classes. The constructor seeds Data with type, version and
 * timestamp. Subclass factories then add their own keys through index initializers on the existing
 * dictionary, which overwrite a repeated key rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public abstract class BaseAutopushEvent : IAutopushEventDto
    {
        public abstract AutopushEventDescriptor EventDescriptor { get; }

        public Dictionary<string,object> Data { get; }

        protected BaseAutopushEvent()
        {
            // EventDescriptor is read here during base construction. This works because derived
            // auto-property initializers run before this constructor, so a descriptor assigned
            // only in a subclass constructor body would still be null at this point.
            Data = new Dictionary<string, object>()
            {
                { AutopushEventFields.EventType, EventDescriptor.EventType },
                { AutopushEventFields.EventVersion, EventDescriptor.Version },
                { AutopushEventFields.EventTimeStamp, UnixTimeConverter.GetCurrentUnixTimestampMillis() }
            };
        }

        public override string ToString()
        {
            var sb = string.Join(",", Data.Select(pair => string.Format("{0}:{1}", pair.Key, pair.Value)));
            return string.Format("{0} with fields:{1}{2}", EventDescriptor, Environment.NewLine, sb);
        }
    }
}
