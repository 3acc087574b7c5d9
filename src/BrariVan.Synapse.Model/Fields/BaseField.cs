/*
 * Base for field descriptions that hold a name, a description and attributes. Accept and Equals
 * are template methods: Accept defers to the subclass's OnAccept for visitor dispatch. Equals
 * checks the runtime type, name and description before asking the subclass's EqualsTo to compare
 * its own state, such as a default value or a referenced type. Subclasses that override
 * GetHashCode fold that extra state into the base hash.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public abstract class BaseField : IField
    {
        /// <summary>
        /// Each subclass calls the Visit overload for its own type, so a visitor receives the
        /// concrete field.
        /// </summary>
        protected abstract void OnAccept(IFieldVisitor visitor);
        /// <summary>
        /// Called only after the runtime types are known to match and the name and description are
        /// equal.
        /// </summary>
        protected abstract bool EqualsTo(IField other);

        protected BaseField(string name,
                            string description,
                            IEnumerable<IFieldAttribute> attributes)
        {
            Name = name;
            Description = description;
            Attributes = attributes;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public IEnumerable<IFieldAttribute> Attributes { get; private set; }

        public void Accept(IFieldVisitor visitor)
        {
            OnAccept(visitor);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IField);
        }

        public bool Equals(IField other)
        {
            if (other == null)
            {
                return false;
            }

            // This is an exact type match. For example, an IntegerField and a LongField with the
            // same name, description and default never compare equal.
            if (other.GetType() != GetType())
            {
                return false;
            }

            // Attributes take no part in equality, nor in the hash.
            return Name == other.Name &&
                   Description == other.Description &&
                   EqualsTo(other);
        }

        public override int GetHashCode()
        {
            // Name and Description must both be non-null here; Attributes are left out to
            // match Equals.
            return HashCodeHelper.Combine(Name.GetHashCode(), Description.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("{0}[{1}]", GetType().Name, Name);
        }
    }
}
