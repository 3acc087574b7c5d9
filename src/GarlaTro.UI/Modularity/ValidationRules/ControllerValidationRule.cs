/*
 * Checks a component's controller type metadata against TController. At most one entry is allowed,
 * and it must name TController or a base type or interface of it. The entry is required unless the
 * constructor is given false; the parameterless constructor requires it. Check and Validate share
 * GetValidationMessage, where null means valid and any text is the failure reason.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.Validation;
using System;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class ControllerValidationRule<TController> : IMetadataValidationRule where TController : class, IController
    {
        private readonly bool _isRequiredControllerType;

        public ControllerValidationRule() : this(true)
        {
        }

        public ControllerValidationRule(bool isRequiredControllerType)
        {
            _isRequiredControllerType = isRequiredControllerType;
        }

        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var validationMessage = GetValidationMessage(context);
            return string.IsNullOrEmpty(validationMessage);
        }              

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var validationMessage = GetValidationMessage(context);
            if (!string.IsNullOrEmpty(validationMessage))
            {
                throw new MetadataValidationException(validationMessage);
            }
        }

        private string GetValidationMessage(ComponentContext context)
        {
            var visitor = new MetadataVisitor();
            context.Metadata.Accept(visitor);

            // A missing entry passes only when it is optional; when a type is present, the checks
            // below still apply.
            if(visitor.ControllerType == null && !_isRequiredControllerType)
            {
                return null;
            }

            // Checked before the type test, because ControllerType then holds only the last entry
            // visited.
            if (visitor.IsMultipleControllerTypes)
            {
                return "Controller type metadata cannot be multiple.";
            }

            if (visitor.ControllerType == null)
            {
                return "Controller type metadata is required.";
            }

            // Example: metadata naming IController with TController as a concrete controller
            // passes; metadata naming a type derived from TController fails, because TController
            // is not assignable to it.
            if (!visitor.ControllerType.IsAssignableFrom(typeof(TController)))
            {
                return $"Controller type '{visitor.ControllerType}' is not supported.";
            }

            return null;
        }

        private sealed class MetadataVisitor : BaseShallowMetadataVisitor
        {
            public Type ControllerType { get; private set; }
            public bool IsMultipleControllerTypes { get; private set; }

            public override void Visit(ControllerMetadata metadata)
            {
                // Becomes true on the second visit; ControllerType always keeps the most recently
                // visited entry.
                IsMultipleControllerTypes = ControllerType != null;

                ControllerType = metadata.ControllerType;
            }
        }
    }
}
