/*
 * Holds the reason, summary and message list that explain why application initialization failed,
 * in a form a data contract serializer reads and writes through the private readonly fields. The
 * constructor checks all three arguments and copies the messages into an array with ToArray, so a
 * lazy or later-changed source sequence does not alter Messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Application.Contracts
{
    [DataContract(Name = "ApplicationInitializationFailure")]
    public sealed class ApplicationInitializationFailure
    {
        public ApplicationInitializationFailure(string reason, string summary, IEnumerable<string> messages)
        {
            Guard.ArgumentIsNotEmpty(reason, nameof(reason));
            Guard.ArgumentIsNotEmpty(summary, nameof(summary));
            Guard.ArgumentIsNotNull(messages, nameof(messages));
            
            _reason = reason;
            _summary = summary;
            _messages = messages.ToArray();
        }
        
        [DataMember(Name = "Reason", IsRequired = true, Order = 0)]
        private readonly string _reason;
        /// <summary>
        /// The Order values write Messages between Reason and Summary, not in the order the
        /// properties are declared.
        /// </summary>
        [DataMember(Name = "Messages", IsRequired = true, Order = 1)]
        private readonly string[] _messages;
        [DataMember(Name = "Summary", IsRequired = true, Order = 2)]
        private readonly string _summary;

        public string Reason => _reason;

        public string Summary => _summary;

        public IEnumerable<string> Messages => _messages;
    }
}
