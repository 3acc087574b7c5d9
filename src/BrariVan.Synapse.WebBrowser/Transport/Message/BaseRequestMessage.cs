/*
 * Base for incoming request messages. It holds an id and a payload, compares instances by value,
 * and dispatches to a visitor through the abstract Accept.
 */
using System;

namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public abstract class BaseRequestMessage : IRequestMessage, IEquatable<BaseRequestMessage>
    {
        internal BaseRequestMessage(string id, string payload)
        {
            this.Id = id;
            this.Payload = payload;
        }

        /// <summary>
        /// Instances are equal only when the runtime types match exactly and both strings are
        /// equal. For example, ConfigureRequestMessage("1","x") does not equal
        /// DiscoverRequestMessage("1","x"), although both hold the same id and payload.
        /// </summary>
        public bool Equals(BaseRequestMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            return other.Id == this.Id && other.Payload == this.Payload;
        }

        public override bool Equals(object other)
        {
            return Equals(other as BaseRequestMessage);
        }

        public string Id { get; }

        public string Payload { get;}

        public abstract void Accept(IRequestMessageVisitor visitor);
    }
}
