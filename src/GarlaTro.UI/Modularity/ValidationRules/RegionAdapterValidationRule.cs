/*
 * Fails a component's metadata validation when the region adapter cannot place TComponent in the
 * region its metadata names. Check and Validate both go through IsApplicable, which hands
 * context.Metadata to context.RegionAdapter; Check returns that answer and Validate throws with
 * the region key and component type.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Validation;
using BrariVan.Shell.Core.Modularity;
using System.Globalization;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    /// <summary>
    /// Delegates to the region adapter whether TComponent can be placed into the region named by
    /// the component's metadata.
    /// </summary>
    public sealed class RegionAdapterValidationRule<TComponent> : IMetadataValidationRule where TComponent : IUiComponent
    {
        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            return IsApplicable(context);
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // Validate queries the adapter itself, so it does not rely on Check having run first.
            if (!IsApplicable(context))
            {
                // Invariant culture keeps the message text independent of the current thread
                // culture.
                throw new MetadataValidationException(string.Format(CultureInfo.InvariantCulture,
                                                                      "Region '{0}' does not support component '{1}'.",
                                                                      context.Region.ComponentKey,
                                                                      typeof(TComponent)));
            }
        }

        /// <summary>
        /// Static because the rule holds no state; everything comes from the context, so one
        /// instance can serve any number of components.
        /// </summary>
        private static bool IsApplicable(ComponentContext context)
        {
            return context.RegionAdapter.IsApplicable<TComponent>(context.Metadata);
        }
    }
}
