/*
 * Validate walks the service map and then the repository in a fixed order and calls empty virtual
 * hooks. A rule overrides only the hooks it needs and reports through AddIssue into a list shared
 * across the walk. Every application reference and every exported or imported action reference
 * goes through both ValidateNamespaceName and ValidateVersion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// A validation rule: walks the metadata set and calls the Validate* method that the rule overrides for each
    /// part of it; the rule reports what it finds with AddIssue.
    /// </summary>
    internal abstract class BaseRule
    {
        private readonly IMetadataSet _metadataSet;
        /// <summary>
        /// Refilled on each Validate call and not locked, so one rule instance must not run
        /// Validate on two threads at once.
        /// </summary>
        private readonly List<IValidationIssue> _issues = new List<IValidationIssue>();

        protected BaseRule(IMetadataSet metadataSet)
        {
            _metadataSet = metadataSet;
        }

        public IEnumerable<IValidationIssue> Validate()
        {
            // Clearing first lets a rule run again without carrying old issues over; the array
            // returned at the end is a copy, so a later run leaves an earlier result unchanged.
            _issues.Clear();
            foreach (var entry in _metadataSet.ServiceMap.Entries)
            {
                ValidateServiceMapEntry(entry);
                // For example, an entry that exports two actions and imports three actions from
                // one application calls ValidateVersion 1 + 2 + 1 + 3 = 7 times, and
                // ValidateNamespaceName as many times.
                ValidateReference(entry.ApplicationReference);
                foreach (var action in entry.ExportedActions)
                {
                    ValidateReference(action);
                }
                foreach (var import in entry.ImportedActions)
                {
                    ValidateReference(import.Application);
                    foreach (var action in import.Actions)
                    {
                        ValidateReference(action);
                    }
                }
            }

            foreach (var ns in _metadataSet.MetadataRepository.Namespaces)
            {
                // Repository entities get only version checks; their namespace is checked once,
                // through the namespace's own name.
                ValidateNamespaceName(ns.Name);
                foreach (var action in ns.Actions)
                {
                    ValidateVersion(action.Name.Version);
                }
                foreach (var message in ns.Messages)
                {
                    ValidateVersion(message.Name.Version);
                }
                foreach (var enumeration in ns.Enumerations)
                {
                    ValidateVersion(enumeration.Name.Version);
                    ValidateEnumeration(enumeration);
                    foreach (var entry in enumeration.Entries)
                    {
                        ValidateEnumerationEntryValue(entry.Value);
                    }
                }
            }

            return _issues.ToArray();
        }

        protected virtual void ValidateServiceMapEntry(IServiceMapEntry serviceMapEntry)
        {
        }

        protected virtual void ValidateNamespaceName(string namespaceName)
        {
        }

        protected virtual void ValidateVersion(int version)
        {
        }

        protected virtual void ValidateEnumeration(IEnumeration enumeration)
        {
        }

        protected virtual void ValidateEnumerationEntryValue(int enumEntryValue)
        {
        }

        protected void AddIssue(IssueCode code, string text)
        {
            // An issue without an explicit severity counts as an error.
            AddIssue(Severity.Error, code, text);
        }

        protected void AddIssue(Severity severity, IssueCode code, string text)
        {
            // The issue names the concrete rule class as its source and inserts the text as
            // argument {0} of the code's template, formatted with the invariant culture.
            _issues.Add(new ValidationIssue(_metadataSet.Version, severity, code, new[] { GetType().Name },
                                            string.Format(CultureInfo.InvariantCulture, IssueCodeMap.Map[code], text)));
        }

        private void ValidateReference(IStrongReference reference)
        {
            ValidateNamespaceName(reference.Namespace);
            ValidateVersion(reference.Name.Version);
        }
    }
}
