/*
 * Limits which kinds of UI metadata a component may carry. Check and Validate each build a fresh
 * MetadataReader over the shared allowed-type set and walk the component's metadata with it; the
 * reader collects every visited metadata whose type is not in the set. Check reports whether that
 * list is empty, and Validate throws one exception naming all of them. Only children, command,
 * content, hotkey, notification, size, tooltip and view component metadata reach OnVisit, so kinds
 * without an override here are never tested against the set.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarlaTro.Contracts;
using MetadataValidationException = GarlaTro.Contracts.MetadataValidationException;

namespace GarlaTro.UI.Modularity.ValidationRules
{
    /// <summary>
    /// Rejects any metadata whose exact runtime type is not in the allowed set; subclasses of an
    /// allowed type are not accepted.
    /// </summary>
    public sealed class MetadataValidationRule : IMetadataValidationRule
    {
        private readonly HashSet<Type> _allowedMetadataTypes;

        public MetadataValidationRule(params Type[] allowedMetadataTypes)
        {
            Guard.ArgumentIsNotNull(allowedMetadataTypes, nameof(allowedMetadataTypes));

            // The array is copied into a set, so duplicate types collapse and later changes to the
            // caller's array have no effect; an empty array makes every checked metadata invalid.
            _allowedMetadataTypes = new HashSet<Type>(allowedMetadataTypes);
        }

        public bool Check(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // A new reader is needed per call because it accumulates invalid metadata; reusing one
            // would carry results from an earlier component into this one.
            var rulesVisitor = new MetadataReader(_allowedMetadataTypes);
            context.Metadata.Accept(rulesVisitor);
            return rulesVisitor.InvalidMetadata.Count == 0;
        }

        public void Validate(ComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // Validate walks the metadata again instead of calling Check, because it needs the
            // collected list to build the message.
            var rulesVisitor = new MetadataReader(_allowedMetadataTypes);
            context.Metadata.Accept(rulesVisitor);
            if (rulesVisitor.InvalidMetadata.Count != 0)
            {
                var message = new StringBuilder("There are invalid metadata in the context:");
                // Each invalid metadata goes on its own line, written with its ToString.
                rulesVisitor.InvalidMetadata.ForEach(m => message.AppendFormat("{0}{1}", Environment.NewLine, m));
                throw new MetadataValidationException(message.ToString());
            }
        }

        private sealed class MetadataReader : BaseUiMetadataVisitor
        {
            private readonly HashSet<Type> _allowedMetadataTypes;
            /// <summary>
            /// Filled in visit order, so the exception message lists invalid metadata in traversal
            /// order.
            /// </summary>
            private readonly List<BaseUiMetadata> _invalidMetadata = new List<BaseUiMetadata>();

            public MetadataReader(HashSet<Type> allowedMetadataTypes)
            {
                _allowedMetadataTypes = allowedMetadataTypes;
            }

            public List<BaseUiMetadata> InvalidMetadata
            {
                get { return _invalidMetadata; }
            }

            /// <summary>
            /// The children metadata itself is checked, but returning false skips the metadata of
            /// the children.
            /// </summary>
            public override bool VisitEnter(ChildrenMetadata metadata)
            {
                // The children metadata is checked before its subtree is skipped, so an allowed
                // set without ChildrenMetadata rejects any component that has children.
                OnVisit(metadata);
                return false;
            }

            public override void Visit(CommandMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(ContentMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(HotkeyMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(NotificationMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(SizeMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(ToolTipMetadata metadata)
            {
                OnVisit(metadata);
            }

            public override void Visit(ViewComponentMetadata metadata)
            {
                OnVisit(metadata);
            }

            /// <summary>
            /// GetType gives the exact runtime type, so the set must list concrete metadata types
            /// rather than base types.
            /// </summary>
            private void OnVisit(BaseUiMetadata metadata)
            {
                var type = metadata.GetType();
                // For example, with CommandMetadata allowed, an instance of a class derived from
                // CommandMetadata has a different GetType and is added to the invalid list.
                if (!_allowedMetadataTypes.Contains(type))
                {
                    _invalidMetadata.Add(metadata);
                }
            }
        }
    }
}
