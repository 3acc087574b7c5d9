/*
 * Base for references that point at a model item by namespace and versioned name. Two references
 * are equal only when their runtime types match and both the namespace and the name are equal. The
 * hash and the text form use the same two parts.
 */
using BrariVan.Synapse.Helpers;

namespace BrariVan.Synapse.Model.References
{
    public abstract class BaseStrongReference : IStrongReference
    {
        protected BaseStrongReference(string @namespace, INameReference name)
        {
            Name = name;
            Namespace = @namespace;
        }

        public string Namespace { get; private set; }

        public INameReference Name { get; private set; }

        public bool Equals(IStrongReference entity)
        {
            if (entity == null)
            {
                return false;
            }

            // The reference type has to match
            if (entity.GetType() != GetType())
            {
                return false;
            }

            // Namespace is compared with ordinal ==. Name must be non-null on the other reference.
            return entity.Namespace == Namespace && entity.Name.Equals(Name);
        }

        public override bool Equals(object value)
        {
            return Equals(value as IStrongReference);
        }

        public override int GetHashCode()
        {
            // Namespace must be non-null, or this throws.
            return HashCodeHelper.Combine(Namespace.GetHashCode(), Name.GetHashCode());
        }

        public override string ToString()
        {
            // For example, namespace "Orders" with NameReference("Create", 2) gives
            // "Orders.Create.2".
            return string.Format("{0}.{1}", Namespace, Name);
        }
    }
}
