/*
 * Session record saved through YAXLib. Identifiers and flags are written as attributes and the two
 * timestamps are written with millisecond precision. Every member tolerates being absent when
 * read.
 */
namespace BrariVan.Toolbar.Model.UserSettings
{
    using System;
    using BrariVan.Toolbar.DataAccess.Analytic;
    using BrariVan.Toolbar.Foundation.Model;
    using YAXLib;

    [YAXSerializableType]
    public struct ToolbarLifetimeSettings : IToolbarLifetimeSettings {
        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore)]
        public Guid SessionId { get; set; }

        /// <summary>
        /// T and Z are literal characters in this format string; hours use the 24-hour clock and
        /// the fraction keeps three digits.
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
