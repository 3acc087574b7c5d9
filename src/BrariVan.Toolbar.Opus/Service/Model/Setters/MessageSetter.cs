/*
 * Setter for a nested message field; it carries only a field name and no value source, so it reads
 * no intent key.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class MessageSetter : BaseSetter, IMessageSetter
    {
        public MessageSetter(string fieldName) : base(fieldName)
        {
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
