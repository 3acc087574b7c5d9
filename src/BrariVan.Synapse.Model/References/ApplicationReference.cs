/*
 * Strong reference to an application, compared by namespace and name through its base class; it
 * adds no state of its own.
 */
namespace BrariVan.Synapse.Model.References
{
    public sealed class ApplicationReference : BaseStrongReference, IApplicationReference
    {
        public ApplicationReference(string @namespace, INameReference name) : base(@namespace, name)
        {
        }
    }
}
