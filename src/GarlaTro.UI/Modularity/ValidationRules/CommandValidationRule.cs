/*
 * Requires a component's metadata to contain exactly one CommandMetadata, found by a shallow
 * visitor. Check only reports whether any command metadata is present. Validate also rejects more
 * than one, so a passing Check does not guarantee Validate passes.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.Validation;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    public sealed class CommandValidationRule : IMetadataValidationRule
    {
        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var visitor = new MetadataVisitor();
            context.Metadata.Accept(visitor);

            // True for one or several command metadata entries; counting them is left to Validate.
            return visitor.CommandMetadata != null;   
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var visitor = new MetadataVisitor();
            context.Metadata.Accept(visitor);
            // The multiple check comes first, so duplicate commands get their own message before
            // the presence check.
            if (visitor.IsMultipleCommand)
            {
                throw new MetadataValidationException("Command metadata cannot be multiple.");
            }

            if (visitor.CommandMetadata == null)
            {
                throw new MetadataValidationException("There should be Command metadata or Factory command metadata.");
            }                      
        }

        private sealed class MetadataVisitor : BaseShallowMetadataVisitor
        {
            public bool IsMultipleCommand { get; private set; }
            public CommandMetadata CommandMetadata { get; private set; }

            public override void Visit(CommandMetadata metadata)
            {
                // The flag becomes true on the second visit and stays true on any later visit,
                // because CommandMetadata is already set by then.
                IsMultipleCommand = CommandMetadata != null;

                CommandMetadata = metadata;
            }
        }
    }
}
