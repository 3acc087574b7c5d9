/*
 * Attaches a permission expression to metadata and reads it back through a visitor. GetPermission
 * runs a PermissionMetadataContextReader over a metadata context. Each PermissionMetadataContext
 * the reader visits combines its expression into the result with the expression's & operator. The
 * context is serializable and has immutable contents, and its equality depends on the identity of
 * the expression.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Context
{
    [Serializable]
    [DataContract(Name = "PermissionMetadataContext")]
    [ImmutableObject(true)]
    public sealed class PermissionMetadataContext : BaseMetadataContext
    {
        /// <summary>
        /// The serialized name is "expression", and the value is required when deserializing.
        /// </summary>
        [DataMember(Name = "expression", IsRequired = true)]
        private readonly BasePrerequisiteExpression _permissionExpression;

        public PermissionMetadataContext(BasePrerequisiteExpression permissionExpression)
        {
            Guard.ArgumentIsNotNull(permissionExpression, "permissionExpression");

            _permissionExpression = permissionExpression;
        }

        /// <summary>
        /// Returns the <see cref="BasePrerequisiteExpression"/> set for this context. Cannot
        /// be <c>null</c>.
        /// </summary>
        public BasePrerequisiteExpression PermissionExpression
        {
            get { return _permissionExpression; }
        }

        /// <summary>
        /// Get the <see cref="BasePrerequisiteExpression"/> for <paramref name="metadata"/>
        /// </summary>
        public static BasePrerequisiteExpression GetPermission(BaseMetadata metadata)
        {
            // The metadata overload only null-checks and then delegates to the context overload.
            Guard.ArgumentIsNotNull(metadata, "metadata");

            return GetPermission(metadata.Context);
        }

        /// <summary>
        /// Get the <see cref="BasePrerequisiteExpression"/> for <paramref name="context"/>
        /// </summary>
        public static BasePrerequisiteExpression GetPermission(BaseMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            PermissionMetadataContextReader reader = new PermissionMetadataContextReader();

            // Double dispatch: Accept calls the reader's Visit overload for each context type it
            // reaches. Only the PermissionMetadataContext overload changes the result.
            context.Accept(reader);

            // The reader starts with a null expression, so this is null unless a permission
            // context was visited.
            return reader.Permission;
        }

        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override Boolean EqualsCore(BaseMetadataContext other)
        {
            PermissionMetadataContext context = (PermissionMetadataContext)other;

            // Two contexts are equal only when they share the same expression instance.
            // Equal-looking but separate expressions compare unequal.
            return ReferenceEquals(_permissionExpression, context._permissionExpression);
        }

        protected override Int32 GetHashCodeCore()
        {
            // The hash comes from the expression itself, while equality is by reference.
            return _permissionExpression.GetHashCode();
        }
    }

    /// <summary>
    /// Visitor that collects permission expressions. Other context types fall through to the base
    /// visitor.
    /// </summary>
    internal sealed class PermissionMetadataContextReader : BaseMetadataContextVisitor
    {
        private BasePrerequisiteExpression _permission;

        public BasePrerequisiteExpression Permission
        {
            get
            {
                return _permission;
            }
        }

        public override void Visit(PermissionMetadataContext context)
        {
            // Uses BasePrerequisiteExpression's & operator. On the first visit the left side is
            // still null.
            _permission &= context.PermissionExpression;
        }
    }
}
