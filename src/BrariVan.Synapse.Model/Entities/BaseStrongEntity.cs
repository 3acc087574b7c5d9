/*
 * Base for named entities: it keeps a name reference and a description, compares two entities by
 * both, and leaves visitor dispatch to each subclass.
 */
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Entities
{
    public abstract class BaseStrongEntity : IStrongEntity
    {
        public abstract void Accept(IEntityVisitor visitor);

        protected BaseStrongEntity(INameReference name, string description)
        {
            Name = name;
            Description = description;
        }

        public INameReference Name { get; private set; }

        public string Description { get; private set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as IStrongEntity);
        }

        public bool Equals(IStrongEntity other)
        {
            if (other == null)
            {
                return false;
            }
            // The runtime type is not compared at this level, so any two IStrongEntity objects
            // with an equal name and an equal description match here. Description is compared with
            // ordinal string ==.
            return Name.Equals(other.Name) && Description == other.Description;
        }

        public override int GetHashCode()
        {
            // Description must be non-null here, or GetHashCode throws.
            return HashCodeHelper.Combine(Name.GetHashCode(), Description.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("{0}[{1}]", GetType().Name, Name);
        }
    }
}
