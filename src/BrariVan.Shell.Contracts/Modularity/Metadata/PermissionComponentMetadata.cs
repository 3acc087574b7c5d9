using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about permission.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PermissionComponentMetadata", Namespace = "autobahn")]
    public sealed class PermissionComponentMetadata :
        BaseComponentItemMetadata
    {
        /// <summary>
        /// Both expressions are required in serialized data; a missing one fails deserialization.
        /// </summary>
        [DataMember(Name = "required", IsRequired = true, Order = 0)]
        private readonly BasePrerequisiteExpression _requiredPrerequisiteExpression;

        [DataMember(Name = "observable", IsRequired = true, Order = 1)]
        private readonly BasePrerequisiteExpression _observablePrerequisiteExpression;

        /// <summary>
        /// Returns a new <see cref="PermissionComponentMetadata"/> type.
        /// </summary>
        /// <param name="requiredPrerequisiteExpression">The expression for a preconditions that are used to verify the required state of the user interface.</param>
        /// <param name="observablePrerequisiteExpression">The expression for a preconditions that are used to verify the observed state of the user interface.</param>
        public PermissionComponentMetadata(BasePrerequisiteExpression requiredPrerequisiteExpression, BasePrerequisiteExpression observablePrerequisiteExpression)
        {
            // Both expressions are checked, so the Accept methods can walk them without null
            // checks.
            Guard.ArgumentIsNotNull(requiredPrerequisiteExpression, nameof(requiredPrerequisiteExpression));
            Guard.ArgumentIsNotNull(observablePrerequisiteExpression, nameof(observablePrerequisiteExpression));

            _requiredPrerequisiteExpression     = requiredPrerequisiteExpression;
            _observablePrerequisiteExpression   = observablePrerequisiteExpression;
        }

        /// <summary>
        /// Gets the required state expression.
        /// </summary>
        public BasePrerequisiteExpression RequiredPrerequisiteExpression => _requiredPrerequisiteExpression;

        /// <summary>
        /// Gets the observable state expression.
        /// </summary>
        public BasePrerequisiteExpression ObservablePrerequisiteExpression => _observablePrerequisiteExpression;

        /// <inherit />
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard
            .ArgumentIsNotNull(visitor, nameof(visitor));

            // The required expression is visited before the observable one; visitors that collect
            // prerequisites see them in this order.
            _requiredPrerequisiteExpression.Accept(visitor);
            _observablePrerequisiteExpression.Accept(visitor);
        }

        /// <summary>
        /// Unlike the plain visitor, the UI visitor gets the whole record and does not walk the two
        /// expressions here.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
