/*
 * Describes one operation as an immutable entity: the name and description held by the base, plus
 * input and output message references and a list of action attributes. Equality and hashing build
 * on the base entity's versions and add both message references and the attributes. Accept hands
 * the action to a visitor.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Entities
{
    public sealed class Action : BaseStrongEntity, IAction
    {
        public Action(INameReference name,
                        string description,
                        IMessageReference inputMessage,
                        IMessageReference outputMessage,
                        IEnumerable<IActionAttribute> attributes) : base(name, description)
        {
            // All three values are stored as given. Equals and GetHashCode dereference both
            // message references and the attribute sequence, so none of them may be null.
            InputMessage = inputMessage;
            OutputMessage = outputMessage;
            Attributes = attributes;
        }

        public IMessageReference InputMessage { get; private set; }

        public IMessageReference OutputMessage { get; private set; }

        public IEnumerable<IActionAttribute> Attributes { get; private set; }

        public override bool Equals(object obj)
        {
            // A null argument, or one that is not an IAction, becomes null through the cast and so
            // compares false.
            return Equals(obj as IAction);
        }

        public bool Equals(IAction other)
        {
            if (other == null)
            {
                return false;
            }
            return base.Equals(other) &&
                   InputMessage.Equals(other.InputMessage) &&
                   OutputMessage.Equals(other.OutputMessage) &&
                   Attributes.SequenceContentEquals<IAttribute>(other.Attributes);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.Combine(base.GetHashCode(), InputMessage.GetHashCode()), OutputMessage.GetHashCode()), Attributes.GetHashCodeRegardlessOrder());
        }

        public override void Accept(IEntityVisitor visitor)
        {
            // Double dispatch: this call selects the visitor's Visit overload for Action, so the
            // visitor receives the concrete type.
            visitor.Visit(this);
        }

        public override string ToString()
        {
            // For example, this gives "[Action Create.2]" when Name is NameReference("Create", 2).
            return string.Format("[Action {0}]", Name);
        }
    }
}
