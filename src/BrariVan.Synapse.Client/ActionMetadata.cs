/*
 * Holds an immutable description of an action: its reference, input and output message references,
 * and its kind. The constructor rejects null references, and the private setters keep the values
 * fixed after construction. Equality is by value over all four parts, and the operators, both
 * Equals overloads and GetHashCode agree with one another so instances can serve as dictionary
 * keys.
 */
namespace BrariVan.Synapse.Client
{
    using System;

    public sealed class ActionMetadata : IEquatable<ActionMetadata>
    {
        /// <summary>
        /// Backing fields for the guarded properties below; each getter throws
        /// InvalidOperationException instead of returning null.
        /// </summary>
        private ActionReference reference;
        private MessageReference inputMessageReference;
        private MessageReference outputMessageReference;

        /// <summary>
        /// Only the three reference arguments are checked; kind is stored as given, even when it is
        /// not a named ActionKind value.
        /// </summary>
        public ActionMetadata(
            ActionReference reference,
            MessageReference inputMessageReference,
            MessageReference outputMessageReference,
            ActionKind kind)
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference", "[NullGuard] reference is null.");
            }

            if (inputMessageReference == null)
            {
                throw new ArgumentNullException("inputMessageReference", "[NullGuard] inputMessageReference is null.");
            }

            if (outputMessageReference == null)
            {
                throw new ArgumentNullException("outputMessageReference", "[NullGuard] outputMessageReference is null.");
            }

            this.Reference = reference;
            this.InputMessageReference = inputMessageReference;
            this.OutputMessageReference = outputMessageReference;
            this.Kind = kind;
        }

        public ActionReference Reference
        {
            get
            {
                return this.reference ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ActionReference BrariVan.Synapse.Client.ActionMetadata::Reference()' is null.");
            }

            private set
            {
                this.reference = value;
            }
        }

        public MessageReference InputMessageReference
        {
            get
            {
                return this.inputMessageReference ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.MessageReference BrariVan.Synapse.Client.ActionMetadata::InputMessageReference()' is null.");
            }

            private set
            {
                this.inputMessageReference = value;
            }
        }

        public MessageReference OutputMessageReference
        {
            get
            {
                return this.outputMessageReference ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.MessageReference BrariVan.Synapse.Client.ActionMetadata::OutputMessageReference()' is null.");
            }

            private set
            {
                this.outputMessageReference = value;
            }
        }

        /// <summary>
        /// Kind needs no guard because an enum value type cannot be null.
        /// </summary>
        public ActionKind Kind { get; private set; }

        public static bool operator ==(
            ActionMetadata left,
            ActionMetadata right)
        {
            // Static object.Equals returns true when both sides are null and false when only one
            // is; otherwise it calls the overridden Equals below.
            return Equals(left, right);
        }

        public static bool operator !=(
            ActionMetadata left,
            ActionMetadata right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Reference: {0}, InputMessageReference: {1}, OutputMessageReference: {2}, Kind: {3}", this.Reference, this.InputMessageReference, this.OutputMessageReference, this.Kind) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.ActionMetadata::ToString()' is null.");
        }

        public bool Equals(ActionMetadata other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this,other))
            {
                return true;
            }

            // Each reference is compared with object.Equals, so the component types' own equality
            // overrides decide whether two references match.
            return Equals(this.Reference, other.Reference) && Equals(this.InputMessageReference, other.InputMessageReference)
                   && Equals(this.OutputMessageReference, other.OutputMessageReference) && this.Kind == other.Kind;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The type test makes an object of any other type compare unequal instead of throwing
            // on the cast.
            return obj is ActionMetadata && Equals((ActionMetadata)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the parts by multiplying by 397 and XOR-ing in the next hash, wrapping
                // on overflow inside unchecked; with component hashes 1, 2, 3 and Kind 0:
                // 1*397=397, 397^2=399, 399*397=158403, 158403^3=158400, 158400*397=62884800, ^0
                // gives 62884800.
                int hashCode = Reference != null ? Reference.GetHashCode() : 0;
                return
                    ((((((hashCode * 397) ^ (InputMessageReference != null ? InputMessageReference.GetHashCode() : 0)))) * 397)
                      ^ (OutputMessageReference != null ? OutputMessageReference.GetHashCode() : 0)) * 397 ^ (int)Kind;
            }
        }
    }
}
