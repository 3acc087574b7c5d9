/*
 * Checks that parameter type and parameter value metadata agree; Check always returns true.
 * Validate reads both with ParameterMetadataReader and rejects duplicates. It allows neither entry
 * at all, and a type without a value only when the component is restored from layout. Otherwise
 * both are required, and the value must suit the type: null only for reference or nullable types,
 * and any other value must be an instance of the type.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using BrariVan.Shell.Contracts.Modularity.Validation;
using System;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class ParameterValidationRule : IMetadataValidationRule
    {
        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // Always true, so inside an OrValidationRule this rule always qualifies when its turn
            // comes.
            return true;
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var metadataReader = new ParameterMetadataReader();
            context.Metadata.Accept(metadataReader);
            if (metadataReader.IsMultipleParameterValue)
            {
                throw new MetadataValidationException("Parameter value metadata cannot be multiple.");
            }

            if (metadataReader.IsMultipleParameterType)
            {
                throw new MetadataValidationException("Parameter type metadata cannot be multiple.");
            }

            // HasParameterValue is tested instead of ParameterValue because a value entry may be
            // present with a null value.
            if (metadataReader.ParameterType == null && !metadataReader.HasParameterValue)
            {
                return;
            }

            // Restoring from layout is the only case where a type may appear without a value.
            if (metadataReader.ParameterType != null && !metadataReader.HasParameterValue && context.IsRestoredFromLayout)
            {
                return;
            }

            if (!metadataReader.HasParameterValue)
            {
                throw new MetadataValidationException("Parameter value metadata is required if there is parameter type in metadata.");
            }

            if (metadataReader.ParameterType == null)
            {
                throw new MetadataValidationException("Parameter type metadata is required if there is parameter value in metadata.");
            }

            // A null value is allowed only for reference or nullable types; Nullable<T> still
            // reports IsValueType, so it is checked for separately.
            if (metadataReader.ParameterValue == null)
            {
                if (metadataReader.ParameterType.IsValueType && Nullable.GetUnderlyingType(metadataReader.ParameterType) == null)
                {
                    throw new MetadataValidationException("Parameter value cannot be null because ParameterType is ValueType.");
                }
            }
            else if (!metadataReader.ParameterType.IsInstanceOfType(metadataReader.ParameterValue))
            {
                // Example: ParameterType long with a boxed int 5 fails, because a boxed int is not
                // an instance of long.
                throw new MetadataValidationException($"Parameter value type is '{metadataReader.ParameterValue.GetType()}' but should be '{metadataReader.ParameterType}'");
            }
        }
    }
}
