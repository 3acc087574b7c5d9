/*
 * Accepts a component's style metadata only if each style is a TStyle in the allowed set and,
 * unless empty style metadata is allowed, at least one style is present. A fresh MetadataReader
 * walks the metadata on every call. It declines to enter component state and children metadata,
 * and it records presence and any invalid style. Validate reuses Check, so both apply the same
 * rule.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.Validation;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class ComponentStyleValidationRule<TStyle> : IMetadataValidationRule
    {
        private readonly bool _allowEmptyStyleMetadata;
        private readonly HashSet<TStyle> _styles;

        public ComponentStyleValidationRule(bool allowEmptyStyleMetadata, params TStyle[] styles)
        {
            Guard.ArgumentIsNotNull(styles, nameof(styles));

            // The allowed styles are copied into a set with default equality for TStyle;
            // duplicates collapse.
            _styles = new HashSet<TStyle>(styles);
            _allowEmptyStyleMetadata = allowEmptyStyleMetadata;
        }

        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var rulesValidator = new MetadataReader(_styles);
            context.Metadata.Accept(rulesValidator);

            // Example: allowed {A, B} with style metadata A and C fails because C is invalid; with
            // no style metadata and allowEmptyStyleMetadata false it fails because HasStyles is
            // false.
            return !rulesValidator.HasInvalidStyles && (_allowEmptyStyleMetadata || rulesValidator.HasStyles);
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // A single message is used whether styles were missing or invalid.
            if (!Check(context))
            {
                throw new MetadataValidationException("There are invalid style metadata in context.");
            }
        }

        private sealed class MetadataReader : BaseUiMetadataVisitor
        {
            private readonly HashSet<TStyle> _styles;

            public MetadataReader(HashSet<TStyle> styleKeys)
            {
                _styles = styleKeys;
            }

            public bool HasStyles { get; private set; }
            public bool HasInvalidStyles { get; private set; }

            public override bool VisitEnter(ComponentStateMetadata metadata)
            {
                return false;
            }

            public override bool VisitEnter(ChildrenMetadata metadata)
            {
                return false;
            }

            public override void Visit<T>(ComponentStyleMetadata<T> metadata)
            {
                HasStyles = true;
                // A style that is not a TStyle, including null, counts as invalid. The cast goes
                // through object because T and TStyle are unrelated generic parameters, and |=
                // keeps an earlier invalid result.
                HasInvalidStyles |= !(metadata.Style is TStyle) || !_styles.Contains((TStyle)(object)metadata.Style);
            }
        }
    }
}
