/*
 * Requires a component's target region to provide a TRegion controller and, when a region key is
 * configured, that region's key to match it. Check and Validate share GetValidationMessage, where
 * null means valid and any text is the failure reason.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Validation;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class RegionValidationRule<TRegion> : IMetadataValidationRule where TRegion : class
    {
        /// <summary>
        /// Set only by the keyed constructor; an empty key means any region key is accepted.
        /// </summary>
        private readonly UiKey _regionKey;

        public RegionValidationRule()
        {
        }

        public RegionValidationRule(UiKey regionKey)
        {
            Guard.ArgumentIsNotNull(regionKey, nameof(regionKey));

            _regionKey = regionKey;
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
            // The controller type is tested first, so a region without TRegion fails whatever its
            // key.
            if (!context.Region.TryGetController(out TRegion region))
            {
                return $"Region '{context.Region}' does not support controller {typeof(TRegion)}";
            }

            // Reached only when TRegion was found; an empty configured key or an equal
            // ComponentKey passes.
            if (_regionKey.IsEmpty || _regionKey == context.Region.ComponentKey)
            {
                return null;
            }

            // The message shows both the expected key and the region's actual key.
            return $"Region key expected is '{_regionKey}' but it was '{context.Region.ComponentKey}'";
        }        
    }
}
