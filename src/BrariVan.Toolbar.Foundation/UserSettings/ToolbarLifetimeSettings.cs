/*
 * Describes one toolbar run for YAXLib XML persistence: a session id, start and close times, a
 * shutdown reason and two flags. Every member is marked so that a missing value is ignored on load
 * rather than raising an error.
 */
using System;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    [YAXSerializableType]
    public struct ToolbarLifetimeSettings : IToolbarLifetimeSettings
    {
        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore)]
        public Guid SessionId { get; set; }

        /// <summary>
        /// CloseDate and StartTime are written as elements rather than attributes, with millisecond
        /// precision; the trailing Z in the pattern is literal text, written whatever the
        /// DateTime.Kind.
        /// </summary>
        [YAXFormat("yyyy-MM-ddTHH:mm:ss.fffZ")]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore)]
        public DateTime CloseDate { get; set; }

        [YAXFormat("yyyy-MM-ddTHH:mm:ss.fffZ")]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore)]
        public DateTime StartTime { get; set; }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(DontSerializeEmptyShutdownReasonSerializer))]
        public ShutdownReason? ShutdownReason { get; set; }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)]
        public bool ShouldReportEvent { get; set; }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)]
        public bool Crushed { get; set; }
    }
}
