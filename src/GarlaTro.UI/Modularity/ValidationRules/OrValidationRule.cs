/*
 * Joins several rules so a component passes if any one of them applies. Check is true when at
 * least one rule's Check is true. Validate runs Validate only on the first rule, in order, whose
 * Check passes, and throws if no rule passes Check.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Validation;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class OrValidationRule : IMetadataValidationRule
    {
        private readonly IEnumerable<IMetadataValidationRule> _rules;

        public OrValidationRule(params IMetadataValidationRule[] rules) : this((IEnumerable<IMetadataValidationRule>)rules)
        {
        }

        public OrValidationRule(IEnumerable<IMetadataValidationRule> rules)
        {
            Guard.ArgumentIsNotNull(rules, nameof(rules));

            // The rules are materialised once, so the enumerable is read once and later
            // enumerations see the same fixed list.
            var validationRules = rules.ToArray();
            // An empty list is rejected here; otherwise Check would always be false and Validate
            // would always throw.
            Guard.ArgumentSatisfies(validationRules.Length != 0, nameof(rules), "There should be validation rules.");

            _rules = validationRules;
        }

        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            return _rules.Any(r => r.Check(context));
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            foreach (var rule in _rules)
            {
                if (rule.Check(context))
                {
                    // Only this rule's Validate runs, and its exception propagates; later rules
                    // are not tried, even if this one throws.
                    rule.Validate(context);
                    return;
                }
            }

            throw new MetadataValidationException("There are no applicable validation rules.");
        }
    }
}
