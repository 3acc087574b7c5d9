/*
 * Log entry that closes a value evaluation, with the value stored as a string.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompleteValue", Namespace = "GarlaTro")]
    public sealed class CompleteValueLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// No null check is made, so whatever string the constructor receives is serialized as
        /// Value.
        /// </summary>
        [DataMember(Name = "Value", Order = 0, IsRequired = true)]
        private readonly string _value;

        public CompleteValueLoggingEntry(int id, TimeSpan stamp, string value) : base(id, stamp)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
