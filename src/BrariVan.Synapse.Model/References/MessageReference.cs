/*
 * Strong reference to a message. It never equals another reference type with the same namespace
 * and name, because the base class checks the runtime type.
 */
namespace BrariVan.Synapse.Model.References
{
    public sealed class MessageReference : BaseStrongReference, IMessageReference
    {
        public MessageReference(string @namespace, INameReference name) : base(@namespace, name)
        {
        }
    }
}
