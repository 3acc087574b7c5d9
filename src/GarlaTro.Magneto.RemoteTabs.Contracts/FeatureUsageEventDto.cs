/*
 * Describes one feature-usage event for sending over a data-contract channel. The constructor
 * requires category, action and object, while app key, context, reference id and subject are
 * optional.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class FeatureUsageEventDto
    {
        [DataMember]
        public string AppKey { get; set; }

        [DataMember]
        public MagnetoFeatureCategories Category { get; set; }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public string Object { get; set; }

        [DataMember]
        public string ReferenceId { get; set; }

        [DataMember]
        public string Context { get; set; }

        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// Optional arguments default to null, so any field left unset travels as null rather than
        /// an empty string.
        /// </summary>
        public FeatureUsageEventDto(MagnetoFeatureCategories category, string action, string @object, string context = null, string referenceId = null, string appKey = null, string subject = null)
        {
            AppKey = appKey;
            Category = category;
            Action = action;
            Object = @object;
            ReferenceId = referenceId;
            Context = context;
            Subject = subject;
        }
    }
}
