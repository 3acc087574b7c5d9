/*
 * Strong reference to an enumeration. A MessageReference with the same namespace and name does not
 * equal it, because the base class checks the runtime type.
 */
namespace BrariVan.Synapse.Model.References
{
    public sealed class EnumerationReference : BaseStrongReference, IEnumerationReference
    {
        public EnumerationReference(string @namespace, INameReference name) : base(@namespace, name)
        {
        }
    }
}
