/*
 * Base for UI component factories that only create a component when metadata validation rules
 * pass. IsApplicable asks each rule for a yes/no Check. CreateAsync runs each rule's Validate and
 * then the subclass's CreateComponentAsync, turning any exception into a failed task. Layout and
 * predefined components default to none, and EnsureUniqueComponent lets subclasses reject a
 * context that already holds a component.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ValidationRules;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public abstract class BaseUiComponentFactory : IUiComponentFactory
    {
        private readonly IMetadataValidationRule[] _rules;
        private static readonly ParameterValidationRule ParameterValidationRule = new ParameterValidationRule();

        protected BaseUiComponentFactory(IEnumerable<IMetadataValidationRule> rules)
        {
            // The shared ParameterValidationRule is appended after the supplied rules, so the rule
            // list is never empty and this rule always runs last. A null rules sequence makes
            // Concat throw here.
            _rules = rules.Concat(new[] { ParameterValidationRule }).ToArray();
        }

        /// <summary>
        /// Gets the component key.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Component key.</returns>
        public virtual UiKey GetComponentKey(ComponentContext context)
        {
            return context.ComponentKey;
        }

        /// <summary>
        /// Indicates weather corresponding component can be created with supplied metadata
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns><c>True</c> if component can be created with supplied metadata otherwise <c>False</c></returns>
        public bool IsApplicable(ComponentContext context)
        {
            foreach (IMetadataValidationRule rule in _rules)
            {
                // Stops at the first rule whose Check fails, so later rules are not consulted.
                if (!rule.Check(context))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates UI component instance asynchronously
        /// </summary>
        /// <param name="context">The context.</param>
        public Task<IUiComponent> CreateAsync(ComponentContext context)
        {
            try
            {
                foreach (IMetadataValidationRule rule in _rules)
                {
                    rule.Validate(context);
                }
                // CreateComponentAsync sits inside the try, so an exception it throws
                // synchronously is handled like a failed Validate: FromException converts it into
                // the returned task instead of letting it reach the caller.
                return CreateComponentAsync(context);
            }
            catch (Exception exception)
            {
                return exception.FromException<IUiComponent>();
            }
        }

        private static readonly Task<ComponentState> EmptyLayoutTask = ((ComponentState) null).FromValue();

        /// <summary>
        /// The default layout is a shared completed task whose result is a null ComponentState.
        /// </summary>
        public virtual Task<ComponentState> GetComponentLayoutAsync(IUiComponent component)
        {
            return EmptyLayoutTask;
        }

        public IEnumerable<IUiComponent> GetPredefinedComponents()
        {
            return Enumerable.Empty<IUiComponent>();
        }

        protected abstract Task<IUiComponent> CreateComponentAsync(ComponentContext context);

        protected void EnsureUniqueComponent(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            if (context.ExistingComponent != null)
            {
                // The message uses the metadata's component key, formatted with the invariant
                // culture.
                string message = String.Format(CultureInfo.InvariantCulture, "Duplicate component with key {0}", 
                    context.Metadata.ComponentKey);
                throw new InvalidOperationException(message);
            }
        }
    }
}
